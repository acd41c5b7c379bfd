/*
 * Command base that is a MonoBehaviour, so subclasses can use coroutines and Update.
 */
using UnityEngine;

namespace Core.Commands
{
    public abstract class MonoCommand : MonoBehaviour, ICommand
    {       
        public abstract void Execute();
        public abstract void Undo();
    }
}
