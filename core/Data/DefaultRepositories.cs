/*
 * Lists repositories by reflecting over the public DbSet properties of ComplianceDbContext,
 * inherited ones included. Every entity set added there therefore appears here under its property
 * name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using Peltafen.Compliance.EntityFrameworkCore;

namespace Peltafen.Compliance.Data
{
    /// <summary>
    /// The repositories every tenant has: the entity sets of <see cref="ComplianceDbContext"/>.
    /// </summary>
    public static class DefaultRepositories
    {
        public static Repository Get(string name)
        {
            // The match ignores case, so "countries" finds "Countries". The result is null when no
            // property matches, and each call rescans the context type.
            return GetAll().FirstOrDefault(x => string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        public static IEnumerable<Repository> GetAll()
        {
            return typeof(ComplianceDbContext).GetProperties()
                .Where(x => x.PropertyType.IsGenericType && x.PropertyType.GetGenericTypeDefinition() == typeof(DbSet<>))
                .Select(x => new Repository { Name = x.Name })
                .ToList();
        }
    }
}
