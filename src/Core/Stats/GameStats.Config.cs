using System.Reflection;
using ConcreteSharedLogic.src.Items;

namespace Core.Stats
{
    public partial class GameStats
    {
        /// <summary>
        /// Takes the stats from the definition of the item _gameID names: each public field under
        /// its own name.
        /// </summary>
        private void FetchConfigValues()
        {
            var config = Definitions.Get<GameItem>(_gameID);
            foreach (var field in config.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                _stats.SetProperty(field.Name, field.GetValue(config));
            }
        }
    }
}
