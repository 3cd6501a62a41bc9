/*
 * Models one map point: its location, display type and the units of activity inspected there, all
 * serializable to JSON.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace JalsaVexModel
{
	public class POI
	{
		[JsonProperty("id")]
		public string Id { get; set; }

		[JsonProperty("uaType")]
		public UATypeDefinition DisplayAs { get; set; }

		[JsonProperty("inspectedUnits")]
		public IEnumerable<UnitOfActivity> InspectedUnits { get; set; }

		[JsonProperty("location")]
		public Geometry Location { get; set; }

		[JsonProperty("showOnMap")]
		public bool ShowOnMap { get; set; }

		public POI()
		{

		}

		internal POI(IEnumerable<UnitOfActivity> uas)
		{
			// ToArray copies the sequence into a new array, so the source is enumerated once and
			// later changes to it do not alter this point.
			InspectedUnits = uas.ToArray();
		}
	}
}
