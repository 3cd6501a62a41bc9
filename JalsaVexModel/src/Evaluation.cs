/*
 * Holds an inspection rating as an enum code plus its display label, serialized under the JSON
 * keys evaluation and evaluationName.
 */
using Newtonsoft.Json;
using System;

namespace JalsaVexModel
{
	public enum EvaluationType
	{
		VeryGood = 1,
		Good = 2,
		ToImprove = 3,
		ToFixQuickly = 4
	};

	public class Evaluation
	{
		[JsonProperty("evaluation")]
		public EvaluationType Type { get; set; }

		[JsonProperty("evaluationName")]
		public string Name { get; set; }

		public Evaluation()
		{

		}
	}
}
