/*
 * Models one inspected establishment: its code, rating, type, activities, address, map visibility
 * and dates, each mapped to a JSON key.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace JalsaVexModel
{
	public class UnitOfActivity
	{
		[JsonProperty("uaCode")]
		public string UACode { get; set; }

		[JsonProperty("evaluation")]
		public Evaluation Evaluation { get; set; }

		[JsonProperty("agreement")]
		public string Agreement { get; set; }

		[JsonProperty("uaType")]
		public UATypeDefinition Type { get; set; }

		/// <summary>
		/// Left null when the JSON has no activities key, so callers must check before enumerating.
		/// </summary>
		[JsonProperty("activities")]
		public IEnumerable<string> Activities { get; set; }

		[JsonProperty("name")]
		public string Name { get; set; }

		[JsonProperty("address")]
		public string Address { get; set; }

		[JsonProperty("postalCode")]
		public string PostalCode { get; set; }

		[JsonProperty("city")]
		public string City { get; set; }

		[JsonProperty("showOnMap")]
		public bool ShowOnMap { get; set; }

		/// <summary>
		/// DateTimeOffset is a value type, so a missing date deserializes as
		/// DateTimeOffset.MinValue, not null.
		/// </summary>
		[JsonProperty("extractionDate")]
		public DateTimeOffset ExtractionDate { get; set; }

		[JsonProperty("auditedAt")]
		public DateTimeOffset AuditedAt { get; set; }

		/// <summary>
		/// Nothing in this class fills or checks these two fields against Name and City.
		/// </summary>
		[JsonProperty("name_clear")]
		public string Name_clear { get; set; }

		[JsonProperty("city_clear")]
		public string City_clear { get; set; }

		public UnitOfActivity()
		{

		}
	}
}
