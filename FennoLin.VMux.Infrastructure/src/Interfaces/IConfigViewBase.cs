/*
 * Minimal view contract that exposes only a settable data context for binding.
 */
namespace FennoLin.VMux.Infrastructure.Interfaces
{
    public interface IConfigViewBase
    {
        object DataContext { get; set; }

    }
}
