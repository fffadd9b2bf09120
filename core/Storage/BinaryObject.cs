/*
 * Database-stored file entity that may belong to a tenant. The constructor assigns a fresh Guid,
 * so each new object has its id before it is saved.
 */
using System;
using Abp.Domain.Entities;

namespace Peltafen.Compliance.Storage
{
    /// <summary>
    /// A file kept in the database.
    /// </summary>
    public class BinaryObject : Entity<Guid>, IMayHaveTenant
    {
        public BinaryObject()
        {
            Id = Guid.NewGuid();
        }

        public int? TenantId { get; set; }
        public string FileName { get; set; }
        public string FileType { get; set; }
        public byte[] Bytes { get; set; }
    }
}
