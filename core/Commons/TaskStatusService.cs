using System;
using Abp.Dependency;

namespace Peltafen.Compliance.Commons
{
    /// <summary>
    /// Gives the tokens background tasks are followed by.
    /// </summary>
    public class TaskStatusService : ITransientDependency
    {
        public string CreateToken(string prefix)
        {
            return prefix + Guid.NewGuid().ToString("N");
        }
    }
}
