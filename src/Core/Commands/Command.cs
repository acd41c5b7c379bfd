/*
 * Plain base class for commands, giving abstract Execute and Undo.
 */
namespace Core.Commands
{
    public abstract class Command : ICommand
    {
        public abstract void Execute();
        public abstract void Undo();
    }
}
