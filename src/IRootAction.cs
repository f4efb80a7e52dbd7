/*
 * A top-level action that can also open child actions by name.
 */
using System;

namespace Prisatix.MAUI
{
    public interface IRootAction : IAction
    {
        IAction EnterAction(String actionName);
    }
}
