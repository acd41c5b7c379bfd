/*
 * Impact effect kinds for hits on animals, stone and trees.
 */
namespace Effects
{
    public enum EffectType
    {
        AnimalHit,
        StoneHit,
        TreeHit
    }
}
