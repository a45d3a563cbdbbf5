/*
 * Plain data classes for a contact repository: a list of contacts, each with optional names,
 * company, city, email, Jid and its own list of numbers. Reference fields stay null when unset;
 * the int and bool fields default to 0 and false.
 */
using System.Collections.Generic;

namespace WinClient.Model.Other
{
	public class JSONContactRepository
	{
		public List<JSONContact>? Contacts { get; set; }
	}

	public class JSONContact
	{
		public string? City { get; set; }

		public string? Company { get; set; }

		public string? Email { get; set; }

		public string? Firstname { get; set; }

		public string? Lastname { get; set; }

		public string? Jid { get; set; }

		public string? Id { get; set; }

		public int Source { get; set; }

		public int SourceType { get; set; }

		public List<JSONNumber>? Numbers { get; set; }
	}

	public class JSONNumber
	{
		public string? Id { get; set; }

		public string? Number { get; set; }

		public string? UnknownTypeString { get; set; }

		public int Type { get; set; }

		public bool IsDefault { get; set; }
	}
}
