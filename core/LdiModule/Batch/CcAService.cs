/*
 * Maintains per-tenant client data through ABP repositories. It converts bytes to Base64, makes a
 * client's stored labels match a given set, and records a traceability subject for a client.
 * Labels and subjects are found by tenant id together with client name or object id, so the same
 * values under another tenant are separate rows.
 */
using System;
using System.Linq;
using Abp.Dependency;
using Abp.Domain.Repositories;

namespace Peltafen.Compliance.LdiModule.Batch
{
    public class CcAService : ICcAService, ITransientDependency
    {
        private readonly IRepository<ClientLabel, long> _clientLabelRepository;
        private readonly IRepository<TraceabilitySubject, long> _traceabilitySubjectRepository;

        public CcAService(IRepository<ClientLabel, long> clientLabelRepository, IRepository<TraceabilitySubject, long> traceabilitySubjectRepository)
        {
            _clientLabelRepository = clientLabelRepository;
            _traceabilitySubjectRepository = traceabilitySubjectRepository;
        }

        /// <summary>
        /// The content as Base64 text.
        /// </summary>
        public string BytesToString(byte[] content)
        {
            // A null input stays null rather than becoming an empty string.
            return content == null ? null : Convert.ToBase64String(content);
        }

        /// <summary>
        /// Makes the given labels the client's labels: missing ones are inserted, the others removed.
        /// </summary>
        public void InsertUpdateLabels(int tenantId, string clientName, string[] labels)
        {
            // A null label set counts as empty, so every stored label of the client is deleted.
            labels ??= new string[0];
            var stored = _clientLabelRepository.GetAllList(x => x.TenantId == tenantId && x.ClientName == clientName);

            // Labels are compared ordinally and case-sensitively. Example: stored {a, b} and given
            // {b, c, c} deletes a and inserts c once.
            foreach (var label in stored.Where(x => !labels.Contains(x.Label)))
                _clientLabelRepository.Delete(label);

            // Distinct keeps a label given twice from being inserted twice.
            foreach (var label in labels.Distinct().Where(x => stored.All(s => s.Label != x)))
                _clientLabelRepository.Insert(new ClientLabel { TenantId = tenantId, ClientName = clientName, Label = label });
        }

        /// <summary>
        /// Registers the subject for the client, or points an existing one at it; 0 is no subject.
        /// </summary>
        public void RegisterTraceabilitySubject(long objectId, int tenantId, string clientName, long? clientId)
        {
            // Object id 0 stands for no subject, so nothing is looked up or written.
            if (objectId == 0)
                return;

            var subject = _traceabilitySubjectRepository.FirstOrDefault(x => x.TenantId == tenantId && x.ObjectId == objectId)
                ?? _traceabilitySubjectRepository.Insert(new TraceabilitySubject { TenantId = tenantId, ObjectId = objectId });
            // The subject, found or just inserted, is changed in place with no Update call, so the
            // change is saved only if the entity is tracked when the unit of work saves.
            subject.ClientName = clientName;
            subject.ClientId = clientId;
        }
    }
}
