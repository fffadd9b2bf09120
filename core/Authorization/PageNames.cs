/*
 * Holds the permission name of the Ldi pages as one constant.
 */
namespace Peltafen.Compliance.Authorization
{
    public static class PageNames
    {
        public const string Ldi = "Pages.Ldi";
    }
}
