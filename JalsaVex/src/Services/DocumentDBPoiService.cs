/*
 * Runs SQL queries against one DocumentDB collection of POI documents, each holding a location and
 * an array of inspected units. Every public method builds a parameterized query and hands it to
 * QueryAsync, which fetches every result page before returning. Unit-level queries JOIN into
 * p.inspectedUnits, so a POI with three units can yield three rows. Only the two search methods
 * pass a caller's cancellation token; the others use none.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using JalsaVexModel;
using Microsoft.Azure.Documents;
using Microsoft.Azure.Documents.Client;
using Microsoft.Azure.Documents.Linq;
using Point = Microsoft.Azure.Documents.Spatial.Point;

namespace JalsaVex.Services
{
    /// <summary>
    /// Reads the points of interest and their inspected units from the DocumentDB collection. When
    /// the database cannot be reached, the client's HttpRequestException reaches the caller.
    /// </summary>
    public class DocumentDBPoiService : IPoiService, ISearchPoiService
    {
        private readonly DocumentClient _client;
        private readonly Uri _collectionUri;

        public DocumentDBPoiService(string endpoint, string authKey, string databaseId, string collectionId)
        {
            _client = new DocumentClient(new Uri(endpoint), authKey);
            // Only forms the collection link from the two ids; no request is made here.
            _collectionUri = UriFactory.CreateDocumentCollectionUri(databaseId, collectionId);
        }

        public Task<IEnumerable<POI>> GetPointsOfInterestNear(double longitude, double latitude, double radius, int limit)
        {
            // ST_DISTANCE measures in metres, and the strict < leaves out a POI lying exactly at
            // the radius. TOP caps the rows, e.g. limit 500 returns at most 500 POIs. Point takes
            // longitude first.
            return QueryAsync<POI>("SELECT TOP @limit * FROM p WHERE ST_DISTANCE(p.location, @point) < @radius",
                new SqlParameterCollection
                {
                    new SqlParameter("@limit", limit),
                    new SqlParameter("@point", new Point(longitude, latitude)),
                    new SqlParameter("@radius", radius)
                }, CancellationToken.None);
        }

        public async Task<int> GetTotalNumberOfControls()
        {
            // COUNT over the join counts units, not POIs: two POIs with 2 and 3 units give 5. The
            // sum adds up every value the query returns, and gives 0 if it returns none.
            var counts = await QueryAsync<int>("SELECT VALUE COUNT(1) FROM p JOIN u IN p.inspectedUnits",
                new SqlParameterCollection(), CancellationToken.None);
            return counts.Sum();
        }

        public async Task<Geometry> GetLocationFromUACode(string uaCode)
        {
            var locations = await QueryAsync<Geometry>("SELECT VALUE p.location FROM p JOIN u IN p.inspectedUnits WHERE u.uaCode = @uaCode",
                new SqlParameterCollection { new SqlParameter("@uaCode", uaCode) }, CancellationToken.None);
            // Takes the location of the first POI that has a matching unit, or the type's default
            // when none matches.
            return locations.FirstOrDefault();
        }

        public Task<IEnumerable<UnitOfActivity>> SearchUnitOfActivitiesWithAgreement(string agreement, CancellationTokenSource cts)
        {
            // CONTAINS matches a substring, so agreement "12" also finds "3120". cts must not be
            // null, as its Token is read here.
            return QueryAsync<UnitOfActivity>("SELECT VALUE u FROM p JOIN u IN p.inspectedUnits WHERE CONTAINS(u.agreement, @agreement)",
                new SqlParameterCollection { new SqlParameter("@agreement", agreement) }, cts.Token);
        }

        public Task<IEnumerable<UnitOfActivity>> SearchUnitOfActivities(CancellationTokenSource cts, string name, string zip, string city)
        {
            // One condition per non-blank argument, joined with AND: with name and zip given, the
            // query ends WHERE CONTAINS(u.name_clear, @name) AND u.postalCode = @zip. With all
            // three blank no WHERE is added and every unit is returned. Name and city go through
            // RemoveDiacritics and are matched as substrings of the _clear fields; the zip must
            // match exactly.
            var conditions = new List<string>();
            var parameters = new SqlParameterCollection();
            if (!string.IsNullOrWhiteSpace(name))
            {
                conditions.Add("CONTAINS(u.name_clear, @name)");
                parameters.Add(new SqlParameter("@name", name.RemoveDiacritics()));
            }
            if (!string.IsNullOrWhiteSpace(zip))
            {
                conditions.Add("u.postalCode = @zip");
                parameters.Add(new SqlParameter("@zip", zip));
            }
            if (!string.IsNullOrWhiteSpace(city))
            {
                conditions.Add("CONTAINS(u.city_clear, @city)");
                parameters.Add(new SqlParameter("@city", city.RemoveDiacritics()));
            }

            var sql = "SELECT VALUE u FROM p JOIN u IN p.inspectedUnits";
            if (conditions.Any())
            {
                sql += " WHERE " + string.Join(" AND ", conditions);
            }
            return QueryAsync<UnitOfActivity>(sql, parameters, cts.Token);
        }

        private async Task<IEnumerable<T>> QueryAsync<T>(string sql, SqlParameterCollection parameters, CancellationToken token)
        {
            var query = _client.CreateDocumentQuery<T>(_collectionUri, new SqlQuerySpec(sql, parameters)).AsDocumentQuery();
            var results = new List<T>();
            // Each ExecuteNextAsync fetches one page; the loop stops when the query reports no
            // more, and the token can cancel any page fetch.
            while (query.HasMoreResults)
            {
                results.AddRange(await query.ExecuteNextAsync<T>(token));
            }
            return results;
        }
    }
}
