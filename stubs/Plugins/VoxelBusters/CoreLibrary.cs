// Stands in for VoxelBusters CoreLibrary (the Essential Kit's base): its error type, per-platform values and
// callback delegates, as the game's billing code uses them.
namespace VoxelBusters.CoreLibrary
{
    public delegate void Callback<TResult>(TResult result);

    public delegate void EventCallback<TResult>(TResult result, Error error);

    public class Error
    {
        public string Description { get; }

        public Error(string description)
        {
            Description = description;
        }

        public override string ToString()
        {
            return Description;
        }
    }

    /// <summary>One value per mobile platform; nothing reads them here, so none is kept.</summary>
    public class RuntimePlatformConstantSet
    {
        public RuntimePlatformConstantSet(string ios = null, string tvos = null, string android = null)
        {
        }
    }
}
