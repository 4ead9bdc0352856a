/*
 * Creates views by name in a named region, and removes one view while activating another.
 */
namespace FennoLin.VMux.Infrastructure.Interfaces
{
    public interface IViewService
    {
        TView InitializeView<TView>(string viewName, string regionName);

        void RemoveDetailOrConfigView<TView>(string removableViewName, string activateViewName, string regionName);
    }
}
