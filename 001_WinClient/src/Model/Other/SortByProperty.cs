/*
 * Fields a list can be sorted by; Name is value 0, the enum's default.
 */
namespace WinClient.Model.Other
{
    public enum SortByProperty
    {
        Name,
        City,
        Company,
        Number,
        Source
    }
}
