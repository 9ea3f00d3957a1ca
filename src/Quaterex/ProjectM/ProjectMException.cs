using System;

namespace Quaterex.ProjectM
{
    /// <summary>
    /// The game's own error: asked for something its state can't give.
    /// </summary>
    public class ProjectMException : Exception
    {
        public ProjectMException(string message)
            : base(message)
        {
        }
    }
}
