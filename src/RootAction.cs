/*
 * A top-level action whose children are real only while the agent is capturing.
 */
namespace Prisatix.MAUI;

public class RootAction : UserAction, IRootAction
{
    internal RootAction(Agent agent, string name) : base(agent, null, name) { }

    public IAction EnterAction(string actionName) => agent.Capturing ? new UserAction(agent, this, actionName) : new NullAction();
}
