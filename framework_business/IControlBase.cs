namespace framework_business
{
    /// <summary>A companion control ("userLink", "files") that the surface controls tell to rebind.</summary>
    public interface IControlBase
    {
        void ReloadControl();
    }
}
