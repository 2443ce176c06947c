using Meta.Passport;
using Xunit;

namespace Meta.Tests
{
    public class PassportTests
    {
        [Fact]
        public void PermissionSetUnitesRoleGrantsAndSetsSingleOperations()
        {
            // Permissions.ResolvePermission merges the allow strings of all the user's roles.
            PermissionSet ps = new PermissionSet("|2||3|");
            ps.Merge("3|4");
            Assert.Equal("2|3|4", ps.AllowString());
            Assert.True(ps.Get(4));
            Assert.False(ps.Get(1));

            ps.Set(4, false);
            ps.Set(2, true);
            ps.Set(1, true);
            Assert.Equal("2|3|1", ps.AllowString());

            // HasPermission: any operation granted; "0" (the list operation) counts, an empty string does not.
            Assert.True(new PermissionSet("0").HasAllow());
            Assert.False(new PermissionSet("|").HasAllow());
        }
    }
}
