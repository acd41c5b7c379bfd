namespace SimpleUI
{
    /// <summary>
    /// The callers name the two kinds in several spellings; each spelling stands for one of the two values.
    /// </summary>
    public enum EnemyType
    {
        Neutral,
        Aggressive,
        neutral = Neutral,
        Animal = Neutral,
        hostile = Aggressive,
        Agressive = Aggressive,
        Mob = Aggressive
    }
}
