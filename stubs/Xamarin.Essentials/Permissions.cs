// Stand-in for Xamarin.Essentials.Permissions: Check answers Unknown until the app has requested that
// permission; the user grants every request. Answers are remembered for this run.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum PermissionStatus { Unknown, Denied, Granted }

    public static class Permissions
    {
        static readonly Dictionary<Type, PermissionStatus> answers = new Dictionary<Type, PermissionStatus>();

        /// <summary>
        /// Unlike Xamarin.Essentials' BasePermission, these methods are not overridable and there
        /// is no ShouldShowRationale or EnsureDeclared, nor the static
        /// Permissions.CheckStatusAsync&lt;T&gt; and RequestAsync&lt;T&gt;.
        /// </summary>
        public abstract class BasePermission
        {
            public Task<PermissionStatus> CheckStatusAsync()
            {
                lock (answers)
                    return Task.FromResult(answers.TryGetValue(GetType(), out var status) ? status : PermissionStatus.Unknown);
            }

            public Task<PermissionStatus> RequestAsync()
            {
                lock (answers)
                    answers[GetType()] = PermissionStatus.Granted;
                return Task.FromResult(PermissionStatus.Granted);
            }
        }

        public class LocationWhenInUse : BasePermission { }
        public class Camera : BasePermission { }
        public class StorageWrite : BasePermission { }
        public class StorageRead : BasePermission { }
        public class Phone : BasePermission { }
    }
}
