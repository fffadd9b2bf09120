using System;
using Abp.Dependency;

namespace Peltafen.Compliance.LdiModule.Batch
{
    public class CcAService : ICcAService, ITransientDependency
    {
        /// <summary>
        /// The content as Base64 text.
        /// </summary>
        public string BytesToString(byte[] content)
        {
            return content == null ? null : Convert.ToBase64String(content);
        }

        public void InsertUpdateLabels(int tenantId, string clientName, string[] labels)
        {
            throw new NotImplementedException("Batch alerts");
        }

        public void RegisterTraceabilitySubject(long objectId, int tenantId, string clientName, long? clientId)
        {
            throw new NotImplementedException("Batch alerts");
        }
    }
}
