/*
 * Connection profile contract. Identity (Guid Id), bearer, selection and custom state are
 * read-only. Name, sort order, the AutoVPN flag and the modification flag can be set.
 */
using System;
using Galrotro.Data;

namespace Galrotro.Contracts.Common
{
    public interface IConnectionProfile
    {
        Guid Id { get; }

        string Name { get; set; }

        bool Selected { get; }

        RankModuleType Bearer { get; }

        int SortOrder { get; set; }

        bool AutoVPN { get; set; }

        bool IsModified { get; set; }

        bool IsCustom { get; }
    }
}
