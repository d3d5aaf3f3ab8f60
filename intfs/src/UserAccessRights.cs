using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using Microsoft.Win32;

namespace intfs
{
    /// <summary>
    /// The current user's effective rights on a registry key, a folder or a file, from the object's
    /// access rules: a right is granted when a rule of the user or of one of the user's groups allows
    /// it and none denies it. A missing object has no rights. Where the platform keeps no access
    /// rules, every right is granted on an object that exists, and the operation itself then tells.
    /// </summary>
    public class UserAccessRights
    {
        private readonly bool _exists;
        private readonly AuthorizationRuleCollection _rules;
        private readonly bool _unreadable;
        private readonly bool _isRegistryKey;

        public UserAccessRights(RegistryKey key)
        {
            if (key == null) return;
            _exists = _isRegistryKey = true;
            _rules = ReadRules(() => key.GetAccessControl(), out _unreadable);
        }

        /// <summary>The rights on a sub-key, read through a read-only handle that is closed again.</summary>
        public UserAccessRights(RegistryKey parent, string subKeyName) : this(parent.OpenSubKey(subKeyName, false), true) { }

        private UserAccessRights(RegistryKey key, bool closeKey) : this(key)
        {
            if (closeKey && key != null) key.Close();
        }

        public UserAccessRights(DirectoryInfo directory)
        {
            if (directory == null || !directory.Exists) return;
            _exists = true;
            _rules = ReadRules(() => directory.GetAccessControl(), out _unreadable);
        }

        public UserAccessRights(string filePath)
        {
            if (!File.Exists(filePath)) return;
            _exists = true;
            _rules = ReadRules(() => File.GetAccessControl(filePath), out _unreadable);
        }

        public bool canReadKey() { return HasRights((int)RegistryRights.ReadKey, (int)FileSystemRights.Read); }

        public bool canWriteKey() { return HasRights((int)RegistryRights.WriteKey, (int)FileSystemRights.Write); }

        public bool canEnumerateSubKeys() { return HasRights((int)RegistryRights.EnumerateSubKeys, (int)FileSystemRights.ListDirectory); }

        public bool canSetValue() { return HasRights((int)RegistryRights.SetValue, (int)FileSystemRights.WriteData); }

        public bool canDelete() { return HasRights((int)RegistryRights.Delete, (int)FileSystemRights.Delete); }

        private static AuthorizationRuleCollection ReadRules(Func<CommonObjectSecurity> getSecurity, out bool unreadable)
        {
            unreadable = false;
            try
            {
                return getSecurity().GetAccessRules(true, true, typeof(SecurityIdentifier));
            }
            catch (PlatformNotSupportedException) { }
            catch (NotImplementedException) { }
            catch (UnauthorizedAccessException) { unreadable = true; }
            // No rules kept (null) grants all; rules that may not be read grant nothing.
            return null;
        }

        private bool HasRights(int registryRights, int fileRights)
        {
            if (!_exists || _unreadable) return false;
            if (_rules == null) return true;

            WindowsIdentity user = WindowsIdentity.GetCurrent();
            int allowed = 0, denied = 0;
            foreach (AuthorizationRule rule in _rules)
            {
                if (!user.User.Equals(rule.IdentityReference) && !user.Groups.Contains(rule.IdentityReference)) continue;
                int rights = rule is RegistryAccessRule registryRule ? (int)registryRule.RegistryRights : (int)((FileSystemAccessRule)rule).FileSystemRights;
                if (((AccessRule)rule).AccessControlType == AccessControlType.Deny) denied |= rights;
                else allowed |= rights;
            }
            int wanted = _isRegistryKey ? registryRights : fileRights;
            return (allowed & wanted) == wanted && (denied & wanted) == 0;
        }
    }
}
