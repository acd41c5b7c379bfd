namespace ConcreteSharedLogic.Modules 
{
    /// <summary>
    /// Событие когда был взят квест
    /// </summary>
    public struct QuestTakedEvent
    {
        /// <summary>
        /// The quest that was taken; set only by the constructor.
        /// </summary>
        public QuestModule.Quest Quest { get; private set; }
        
        public QuestTakedEvent(QuestModule.Quest quest)
        {
            Quest = quest;
        }
    }
}
