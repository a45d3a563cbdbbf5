/*
 * Immutable sort choice: the property to sort by and whether the order is ascending.
 */
namespace WinClient.Model.Other
{
	public record SortBy(SortByProperty Property, bool IsAscending);
}
