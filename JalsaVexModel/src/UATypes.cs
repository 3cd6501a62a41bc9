/*
 * Defines the activity-type codes and a fixed lookup from each code to a definition carrying its
 * display name. The lookup is built once in the static constructor and exposed only through the
 * read-only Mapping property. Each definition stores its own code, so a definition taken from the
 * map can be serialized on its own. Every one of the 18 codes has an entry, so lookups by a
 * declared code succeed.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace JalsaVexModel
{
	public enum UAType
	{
		GeneralGrocery = 1,
		Bakery = 2,
		Butchery = 3,
		Fishmonger = 4,
		CheeseDairy = 5,
		Delicatessen = 6,
		Glacier = 7,
		Chocolate = 8,
		Primeur = 9,
		Restaurant = 10,
		CollectiveCatering = 11,
		Supermarket = 12,
		Various = 13,
		ProductionTransformation = 14,
		NoteA = 15,
		NoteB = 16,
		NoteC = 17,
		NoteD = 18

	};

	public class UATypeDefinition
	{
		[JsonProperty("type")]
		public UAType Type { get; set; }

		[JsonProperty("name")]
		public string Name { get; set; }

		public UATypeDefinition()
		{

		}
	}

	public class UATypeMapping
	{
		/// <summary>
		/// Assigned only in the static constructor, which runs before Mapping is first read.
		/// </summary>
		private static ReadOnlyDictionary<UAType, UATypeDefinition> _mapping;
		public static ReadOnlyDictionary<UAType, UATypeDefinition> Mapping
		{
			get { return _mapping; }
		}

		public UATypeMapping() { }

		/// <summary>
		/// Dictionary.Add throws on a repeated key, so listing a code twice would make the type
		/// fail to initialize and every later use of UATypeMapping would throw.
		/// </summary>
		static UATypeMapping() // Static UATypes constructor
		{
			// Insertion order does not follow the enum order and has no effect on lookups by key.
			var types = new Dictionary<UAType, UATypeDefinition>();
			types.Add(UAType.Bakery, new UATypeDefinition { Type = UAType.Bakery, Name = "Boulangerie-Pâtisserie" });
			types.Add(UAType.Butchery, new UATypeDefinition { Type = UAType.Butchery, Name = "Boucherie-Charcuterie" });
			types.Add(UAType.GeneralGrocery, new UATypeDefinition { Type = UAType.GeneralGrocery, Name = "Alimentation générale" });
			types.Add(UAType.Fishmonger, new UATypeDefinition { Type = UAType.Fishmonger, Name = "Poissonnerie" });
			types.Add(UAType.CheeseDairy, new UATypeDefinition { Type = UAType.CheeseDairy, Name = "Fromagerie" });
			types.Add(UAType.Delicatessen, new UATypeDefinition { Type = UAType.Delicatessen, Name = "Traiteur" });
			types.Add(UAType.Glacier, new UATypeDefinition { Type = UAType.Glacier, Name = "Glacier" });
			types.Add(UAType.Chocolate, new UATypeDefinition { Type = UAType.Chocolate, Name = "Chocolatier" });
			types.Add(UAType.Primeur, new UATypeDefinition { Type = UAType.Primeur, Name = "Primeur" });
			types.Add(UAType.Restaurant, new UATypeDefinition { Type = UAType.Restaurant, Name = "Restaurant" });
			types.Add(UAType.CollectiveCatering, new UATypeDefinition { Type = UAType.CollectiveCatering, Name = "Restauration collective" });
			types.Add(UAType.Various, new UATypeDefinition { Type = UAType.Various, Name = "Multi-activité" });
			types.Add(UAType.Supermarket, new UATypeDefinition { Type = UAType.Supermarket, Name = "Supermarché/Hypermarché" });
			types.Add(UAType.ProductionTransformation, new UATypeDefinition { Type = UAType.ProductionTransformation, Name = "Production/Transformation" });
			types.Add(UAType.NoteA, new UATypeDefinition { Type = UAType.NoteA, Name = "Note A" });
			types.Add(UAType.NoteB, new UATypeDefinition { Type = UAType.NoteB, Name = "Note B" });
			types.Add(UAType.NoteC, new UATypeDefinition { Type = UAType.NoteC, Name = "Note C" });
			types.Add(UAType.NoteD, new UATypeDefinition { Type = UAType.NoteD, Name = "Note D" });
			// The wrapper blocks adding or removing entries, but the definition objects stay
			// shared and settable, so changing one Name changes it for every caller. Indexing with
			// an undeclared value, such as (UAType)0, throws KeyNotFoundException.
			_mapping = new ReadOnlyDictionary<UAType, UATypeDefinition>(types);
		}
	}
}
