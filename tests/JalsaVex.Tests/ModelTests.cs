/*
 * Checks the model helpers and JSON mapping without the device: RemoveDiacritics and ParsePiped on
 * literal strings, and a POI document read by Newtonsoft.Json into POI with its units, types,
 * evaluations and dates.
 */
using System;
using System.Linq;
using JalsaVexModel;
using Newtonsoft.Json;
using Xunit;

namespace JalsaVex.Tests
{
	public class ModelTests
	{
		[Fact]
		public void RemoveDiacriticsLowersTrimsReplacesAndRemoves()
		{
			// The text is trimmed and lowered, accents are dropped, the hyphen and apostrophe
			// become spaces, and "!" and the parentheses are removed.
			Assert.Equal("creme brulee", "  Crème-Brûlée! ".RemoveDiacritics());
			Assert.Equal("l ile de france", "L'île de (France)".RemoveDiacritics());
		}

		[Fact]
		public void ParsePipedDropsEmptySegments()
		{
			// Empty pieces between pipes and after the last pipe are dropped, and an empty input
			// gives an empty sequence.
			Assert.Equal(new[] { "a", "b" }, "a||b|".ParsePiped());
			Assert.Empty("".ParsePiped());
		}

		[Fact]
		public void PoiDocumentDeserializesWithUnitsTypesEvaluationAndDates()
		{
			const string json = @"{
				""id"": ""poi-1"",
				""uaType"": { ""type"": 13, ""name"": ""Multi-activité"" },
				""showOnMap"": true,
				""location"": { ""type"": ""Point"", ""coordinates"": [2.3499, 48.8534] },
				""inspectedUnits"": [
					{ ""uaCode"": ""UA1"", ""agreement"": ""FR 75.101.001 CE"", ""name"": ""Le Café"", ""name_clear"": ""le cafe"",
					  ""city"": ""Paris"", ""city_clear"": ""paris"", ""postalCode"": ""75004"", ""showOnMap"": true,
					  ""uaType"": { ""type"": 10, ""name"": ""Restaurant"" }, ""activities"": [""Restaurant"", ""Traiteur""],
					  ""evaluation"": { ""evaluation"": 2, ""evaluationName"": ""Satisfaisant"" }, ""auditedAt"": ""2026-03-05T00:00:00+00:00"" },
					{ ""uaCode"": ""UA2"", ""name"": ""Boulangerie"", ""showOnMap"": false,
					  ""uaType"": { ""type"": 2, ""name"": ""Boulangerie-Pâtisserie"" }, ""activities"": [],
					  ""evaluation"": { ""evaluation"": 4, ""evaluationName"": ""A corriger de manière urgente"" } }
				]
			}";

			var poi = JsonConvert.DeserializeObject<POI>(json);

			// The POI's uaType 13 is read as Various. The coordinates are longitude then latitude,
			// so index 1 holds 48.8534.
			Assert.Equal(UAType.Various, poi.DisplayAs.Type);
			Assert.Equal(48.8534, poi.Location.Coordinates[1]);
			Assert.Equal(2.3499, poi.Location.Coordinates[0]);
			var units = poi.InspectedUnits.ToList();
			Assert.Equal(2, units.Count);
			Assert.Equal(UAType.Restaurant, units[0].Type.Type);
			Assert.Equal(new[] { "Restaurant", "Traiteur" }, units[0].Activities);
			Assert.Equal(EvaluationType.Good, units[0].Evaluation.Type);
			Assert.Equal("le cafe", units[0].Name_clear);
			Assert.Equal(new DateTimeOffset(2026, 3, 5, 0, 0, 0, TimeSpan.Zero), units[0].AuditedAt);
			// The second unit has no auditedAt, so AuditedAt stays DateTimeOffset.MinValue, and
			// its evaluation 4 is read as ToFixQuickly.
			Assert.False(units[1].ShowOnMap);
			Assert.Equal(EvaluationType.ToFixQuickly, units[1].Evaluation.Type);
			Assert.Equal(DateTimeOffset.MinValue, units[1].AuditedAt);
		}
	}
}
