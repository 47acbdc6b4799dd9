/*
 * Declares query, lookup, add, edit and delete operations on UserType records, with IDisposable
 * for cleanup.
 */
using DAL.Workflow.Entities;
using System;
using System.Linq;

namespace DAL.Workflow.IRepositories
{
    public interface IUserTypeRepository<TUserType> : IDisposable
    {
        IQueryable<UserType> GetAllQueryable();
        UserType GetById(int id);
        void Add(UserType entity);
        void Edit(int id, UserType entity);
        void Delete(UserType entity);
    }
}
