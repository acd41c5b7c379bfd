/*
 * Places an island icon on a target with difficulty, timer, offset and sprite.
 */
using UnityEngine;

public interface IIslandIcon
{
    void SetIslandIcon(Transform target, int difficult, bool enableTimer, AreaIsland currentIsland, Vector3 addedOffset, Sprite Image = null);
}
