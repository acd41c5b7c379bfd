/*
 * Alerts every listener within a radius of a transform: it collects the colliders overlapping a
 * sphere and calls Listen on each AbstractNoizable in the shared cache whose transform matches a
 * hit; Undo does nothing.
 */
using Core.Noize;
using UnityEngine;

namespace Core.Commands {
public class CmdNoize : Command {
    /// <summary>
    /// Reused hit buffer: OverlapSphereNonAlloc writes at most 100 colliders into it, and any
    /// further overlaps in the same query are left out.
    /// </summary>
    private readonly Collider[] _hits = new Collider[100];
    private readonly float _radius;
    private readonly LayerMask _layers;
    private readonly Transform _targetTransform;

    private CmdNoize(Transform targetTransform, float radius, LayerMask layers) {
        _targetTransform = targetTransform;
        _radius = radius;
        _layers = layers;
    }

    public static CmdNoize Get(Transform targetTransform, float radius, LayerMask layers) {
        return new CmdNoize(targetTransform, radius, layers);
    }

    public override void Execute() {
        // Trigger colliders are skipped, so only solid colliders on the given layers can reach a
        // listener.
        var hitsCount = Physics.OverlapSphereNonAlloc(_targetTransform.position, _radius, _hits, _layers, QueryTriggerInteraction.Ignore);
        for (var i = 0; i < hitsCount; i++)
            for (var j = 0; j < AbstractNoizable.NoizablesCache.Count; j++)
                if (AbstractNoizable.NoizablesCache[j].transform == _hits[i].transform) {
                    AbstractNoizable.NoizablesCache[j].Listen();
                    // After a hit's listener is found, the search stops, so each hit calls Listen
                    // at most once.
                    break;
                }
    }

    public override void Undo() {
    }
}
}
