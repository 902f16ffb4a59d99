/*
 * Plain data record for an API identity: user name, password hash, lockout settings, security and
 * concurrency stamps, and creation and modification times, with no behavior of its own.
 */
namespace LicensingManagerService
{
    class IdentityApi
    {
        public int Id { get; set; }
        public string ApiId { get; set; }
        public string UserName { get; set; }
        public string PasswordHash { get; set; }
        public System.DateTimeOffset? LockoutEnd { get; set; }
        public bool LockOutEnabled { get; set; }
        public string SecurityStamp { get; set; }
        public string ConcurrencyStamp { get; set; }
        public System.DateTime CreatedDate { get; set; }
        public System.DateTime ModifiedDate { get; set; }
    }
}
