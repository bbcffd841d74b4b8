/*
 * Selects which registry change ApplyRegistryChange makes for a startup entry.
 */
namespace delayedExec
{
    enum ChangeAction
    {
        None,
        Delete,
        Add
    }
}
