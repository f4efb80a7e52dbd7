/*
 * Adds EnterAction to NullAction and returns a new NullAction for every child.
 */
namespace Prisatix.MAUI;

public class NullRootAction : NullAction, IRootAction
{
    public NullRootAction() { }
    public IAction EnterAction(string actionName) => new NullAction();
}
