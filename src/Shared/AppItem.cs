/*
 * Declares an enum without members; callers here only pass default(AppItem).
 */
namespace MilaLia.Core.Shared
{
    public enum AppItem
    {
    }
}
