namespace CYDEVEX.Page
{
    /// <summary>
    /// A page told when its tab or carousel position becomes the shown one.
    /// </summary>
    public interface IApperable
    {
        void OnAppeared();
    }
}
