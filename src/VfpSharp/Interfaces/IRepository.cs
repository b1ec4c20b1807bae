/*
 * Generic storage contract keyed by a string ID: list all, fetch one, upsert, delete.
 */
using System.Collections.Generic;

namespace VfpSharp.Interfaces
{
    public interface IRepository<T>
    {
        IEnumerable<T> GetAll();
        T GetById(string itemID);
        void InsertOrReplace(T item);
        bool Delete(string itemID);
    }
}
