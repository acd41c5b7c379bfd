/*
 * A command that can be executed and later reversed by Undo.
 */
namespace Core.Commands
{
    public interface ICommand
    {
        void Execute();
        void Undo();
    }
}
