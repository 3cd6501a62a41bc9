/*
 * Describes a map shape as a type string and a numeric coordinate array, mapped to JSON.
 */
using Newtonsoft.Json;
using System;

namespace JalsaVexModel
{
	public class Geometry
	{
		[JsonProperty("type")]
		public string Type { get; set; }

		[JsonProperty("coordinates")]
		public double[] Coordinates { get; set; }

		public Geometry()
		{

		}
	}
}
