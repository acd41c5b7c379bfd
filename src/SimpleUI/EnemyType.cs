namespace SimpleUI
{
    public enum EnemyType
    {
        Neutral,
        Aggressive
    }
}
