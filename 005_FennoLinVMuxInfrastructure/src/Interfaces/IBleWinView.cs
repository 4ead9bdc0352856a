namespace FennoLin.VMux.Infrastructure.Interfaces
{
    public interface IBleWinView : IView
    {
    }
}
