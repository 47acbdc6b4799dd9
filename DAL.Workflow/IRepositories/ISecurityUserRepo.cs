/*
 * Declares synchronous lookups that link security users, user types, employees, sections, branches
 * and mobile or FCM tokens, with IDisposable for cleanup. None of the members returns a Task, so
 * every call blocks until its result is ready.
 */
using System;
using System.Collections.Generic;
using DAL.Workflow.Entities;
using System.Linq;
using DAL.Workflow.Models;

namespace DAL.Workflow.IRepositories
{
    public interface ISecurityUserRepo<TSecurityUser> : IDisposable
    {
       


        SecurityUser GetById(int userCode);
        UserType GetUserTypeById(int userTypeCode);
        List<UserType> GetUserTypesByIdsList(List<int> userTypeCodes);
        /// <summary>
        /// The int? result lets the lookup report no user as null; the overload below takes an
        /// explicit connection string instead of the repository's own.
        /// </summary>
        int? GetUserIdByEmployeeCode(int employeeCode);
        SecurityUser GetUserByEmployeeCode(int employeeCode);
        List<SecurityUser> FindUsersByGroup(int locationCode, int userCode, bool isLocationManadatory, int? groupCode);
        IQueryable<int> GetEmployeesWithUserID(int actionby);
        Employee GetEmployeeByUserCode(int actionby);
        int? GetUserIdByEmployeeCode(int employeeCode, string conn);
        SecurityUser GetSecurityUserByType(int userTypeCode);
        UserType GetUserByUserType(int userTypeCode);
        /// <summary>
        /// Several members here default branchId to 0, so callers may omit it.
        /// </summary>
        List<int> GetUsersFromMobileToken(List<int> userIdz, int branchId = 0);
        List<string> GetUserFcmToken(int userId, int branchId = 0);
        bool GetAttendanceByProject(int userCode);
        int? GetEmployeeCodeByUserId(int userId);
        /// <summary>
        /// Elements are int?, so callers must handle null entries in the returned list.
        /// </summary>
        List<int?> getEmployeesCodeBySecGroupCode(int groupCode);
        /// <summary>
        /// The last three filters default to empty strings, so callers may pass only the first five
        /// arguments.
        /// </summary>
        List<Section> GetSectionsByUser(int userId, byte locationCode, DropDownTextKinds textKind,
                bool _isLocationMandatory, string filter = "", string divisionCode = "",
                string departmentCode = "");
        SecurityUser GetUserById(int userCode, int branchId = 0);
        int? GetDefaultBranchId(int clientUserCode);
        List<MobileToken> GetMobileTokenUsers(List<int> userIdz, int branchId = 0);
        List<int> GetUserIdzByEmployeeCodez(List<int> employeeCodes);
    }
}
