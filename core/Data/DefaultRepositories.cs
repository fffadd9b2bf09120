using System;
using System.Collections.Generic;

namespace Peltafen.Compliance.Data
{
    /// <summary>
    /// The repositories every tenant has.
    /// </summary>
    public static class DefaultRepositories
    {
        public static Repository Get(string name)
        {
            throw new NotImplementedException("Data sync and tenant set-up");
        }

        public static IEnumerable<Repository> GetAll()
        {
            throw new NotImplementedException("Data sync and tenant set-up");
        }
    }
}
