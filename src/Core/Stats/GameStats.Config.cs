namespace Core.Stats
{
    public partial class GameStats
    {
        private void FetchConfigValues() { throw new System.NotImplementedException(); }
    }
}
