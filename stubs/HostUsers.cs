// Stand-in for the host's users, login and permission services (Sage.PL.Users): the interfaces the
// module calls and plain in-memory implementations holding what their creator gives them.
using System;
using System.Collections.Generic;
using System.Linq;
using Sage.PL.Users.Interfaces.DTO;

namespace Sage.PL.Users.Interfaces.DTO
{
    public class User
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}

namespace Sage.PL.Users.Interfaces.Services
{
    public interface IUsersService
    {
        List<User> GetAllActiveUsers();
        List<User> GetAllUsers();
        string GetUserLoginById(int id);
    }

    public interface ILoginService
    {
        User CurrentUser { get; }
    }

    public interface IModulePermissionManager
    {
        bool HasModulePermission();
        bool HasOperationPermission(string permission);
    }

    public class UsersService : IUsersService
    {
        private readonly List<User> _activeUsers;
        private readonly List<User> _inactiveUsers;

        public UsersService(IEnumerable<User> activeUsers, IEnumerable<User> inactiveUsers)
        {
            _activeUsers = activeUsers.ToList();
            _inactiveUsers = inactiveUsers.ToList();
        }

        public List<User> GetAllActiveUsers() => _activeUsers.ToList();

        public List<User> GetAllUsers() => _activeUsers.Concat(_inactiveUsers).ToList();

        public string GetUserLoginById(int id) => GetAllUsers().FirstOrDefault(x => x.Id == id)?.Name;
    }

    public class LoginService : ILoginService
    {
        public User CurrentUser { get; set; }
    }

    public class ModulePermissionManager : IModulePermissionManager
    {
        private readonly bool _hasModulePermission;
        private readonly Predicate<string> _hasOperationPermission;

        public ModulePermissionManager(bool hasModulePermission, Predicate<string> hasOperationPermission)
        {
            _hasModulePermission = hasModulePermission;
            _hasOperationPermission = hasOperationPermission;
        }

        public bool HasModulePermission() => _hasModulePermission;

        public bool HasOperationPermission(string permission) => _hasOperationPermission(permission);
    }
}
