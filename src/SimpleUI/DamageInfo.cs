/*
 * Display data for one enemy hit: name, kind, normalized hp, damage dealt and start times.
 */
namespace SimpleUI
{
    public struct DamageInfo
    {
        public string NameOfEnemy;
        public float TargetNormalizedHp;
        public float DamageDone;
        public float TimeStartShow;
        public float BackgroundHelathDelayStart;
        public EnemyType TypeOfEnemy;
    }
}
