/*
 * Declares one async lookup that returns a list of groups for a user code.
 */
using DAL.Workflow.Entities;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DAL.Workflow.IRepositories
{
    /// <summary>
    /// Because the type parameter is named SecurityGroup, that name here means the caller's type
    /// argument and hides any same-named type from the using directives.
    /// </summary>
    public interface ISecurityGroupRepo<SecurityGroup> : IDisposable
    {
        Task<List<SecurityGroup>> GetAll(int userCode);
    }
}
