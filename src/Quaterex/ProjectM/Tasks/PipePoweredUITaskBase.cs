namespace Quaterex.ProjectM.Tasks
{
    /// <summary>
    /// A screen that fetches its data over the network while it shows; _dataLoading holds its
    /// buttons back until the data is in.
    /// </summary>
    public class PipePoweredUITaskBase : UITaskBase
    {
        protected bool _dataLoading;

        public PipePoweredUITaskBase(string name) : base(name)
        {
        }
    }
}
