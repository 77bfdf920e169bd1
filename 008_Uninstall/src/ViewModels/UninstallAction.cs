/*
 * One removal step that UninstallProgressVm runs, in registration order, with the shared context.
 */
namespace Uninstall.ViewModels
{
    public delegate void UninstallAction(UninstallContext context);
}
