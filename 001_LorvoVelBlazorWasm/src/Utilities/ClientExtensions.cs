/*
 * Turns a Telerik grid's DataSourceRequest into the shared SearchRequest. Sorts become field and
 * direction pairs. Each top-level composite filter becomes one QueryFilter whose extra conditions
 * hang off its AndFilters or OrFilters lists. Operators are mapped to short strings by
 * GetQueryOperator. And and Or change the filter they are called on and return it, so calls chain.
 * DateFilterToUtc runs on the finished SearchRequest before sending and swaps one date filter for
 * a UTC copy.
 */
using LorvoVel.Shared.Extensions;
using LorvoVel.Shared.Queries;
using Microsoft.AspNetCore.Components;
using Telerik.DataSource;

namespace LorvoVel.BlazorWasm.Utilities;

public static class ClientExtensions
{
    /// <summary>
    /// With isInRoute true this is a case-insensitive prefix test, so route "accounts" matches the
    /// base-relative path "accounts/5". With false the whole path must equal the route, so the same
    /// pair gives false.
    /// </summary>
    public static bool IsCurrentRoute(this NavigationManager navigationManager, string route, bool isInRoute = true)
    {
        var searchingRoute = navigationManager.ToBaseRelativePath(navigationManager.Uri);
        return isInRoute
            ? searchingRoute.StartsWith(route, StringComparison.OrdinalIgnoreCase)
            : searchingRoute.Equals(route, StringComparison.OrdinalIgnoreCase);
    }

    public static SearchRequest ToSearchRequest(
        this DataSourceRequest request,
        ICollection<QueryFilter>? additionalFilters = null)
    {
        var sorts = request.Sorts
            .Select(x => new QuerySort(x.Member, x.SortDirection == ListSortDirection.Ascending ? "asc" : "desc"))
            .ToList();
        // The extra filters are copied into a new list, so adding grid filters below leaves the
        // caller's collection untouched; null gives an empty list.
        var filters = additionalFilters is not null ? new(additionalFilters) : new List<QueryFilter>();
        if (request.Filters is null || !request.Filters.Any())
        {
            // SearchRequest is given the Telerik page minus one, so grid page 1 with size 20
            // becomes (0, 20).
            return new(request.Page - 1, request.PageSize, sorts, filters);
        }

        // Only CompositeFilterDescriptor entries survive the cast. A lone top-level
        // FilterDescriptor, and any composite nested inside a composite, becomes null and is
        // dropped.
        var simpleFilters = request.Filters
            .Select(x => x as CompositeFilterDescriptor)
            .Where(x => x is not null);
        foreach (var filter in simpleFilters!)
        {
            var composite = filter!.FilterDescriptors
                .Select(x => x as FilterDescriptor)
                .Where(x => x is not null)
                .ToList();
            if (!composite.Any())
            {
                continue;
            }

            // The first condition is the root. For a grid range such as price gte 10 and lte 50,
            // the root is gte 10 and lte 50 goes into its AndFilters.
            var queryFilter = new QueryFilter(composite[0]!.Member, composite[0]!.Operator.GetQueryOperator(),
                composite[0]!.Value);
            if (composite.Count > 1)
            {
                foreach (var otherFilter in composite.Skip(1))
                {
                    // The composite's single logical operator decides for every extra condition,
                    // so all of them land in OrFilters or all in AndFilters.
                    if (filter.LogicalOperator == FilterCompositionLogicalOperator.Or)
                    {
                        queryFilter.Or(otherFilter!.ToQueryFilter());
                        continue;
                    }

                    queryFilter.And(otherFilter!.ToQueryFilter());
                }
            }

            filters.Add(queryFilter);
        }

        return new(request.Page - 1, request.PageSize, sorts, filters);
    }

    public static QueryFilter And(this QueryFilter filter, QueryFilter andFilter)
    {
        filter.AndFilters.Add(andFilter);
        return filter;
    }

    public static QueryFilter Or(this QueryFilter filter, QueryFilter orFilter)
    {
        filter.OrFilters.Add(orFilter);
        return filter;
    }

    public static QueryFilter ToQueryFilter(this FilterDescriptor descriptor)
    {
        return new QueryFilter(descriptor.Member, descriptor.Operator.GetQueryOperator(), descriptor.Value);
    }

    // Operator stuff

    public static string GetQueryOperator(this FilterOperator op)
    {
        return op switch
        {
            FilterOperator.IsEqualTo => "eq",
            FilterOperator.IsNotEqualTo => "neq",
            FilterOperator.IsLessThan => "lt",
            FilterOperator.IsLessThanOrEqualTo => "lte",
            FilterOperator.IsGreaterThanOrEqualTo => "gte",
            FilterOperator.IsGreaterThan => "gt",
            FilterOperator.Contains => "contains",
            FilterOperator.DoesNotContain => "not contains",
            FilterOperator.IsContainedIn => "in",
            FilterOperator.StartsWith => "starts with",
            FilterOperator.EndsWith => "ends with",
            _ => "raw"
        };
    }

    /// <summary>
    /// Use before sending to search in order to convert local dates to utc
    /// </summary>
    /// <param name="request"></param>
    /// <param name="filterName"></param>
    public static void DateFilterToUtc(this SearchRequest request, string filterName)
    {
        if (request == null)
        {
            return;
        }

        // Only the first filter on that field is converted. Its Value, its first AndFilters entry
        // and every OrFilters entry must hold a DateTime, or the casts throw.
        var filter = request.Filters?.FirstOrDefault(f => f.Field == filterName);
        if (filter != null)
        {
            var utcValue = ((DateTime)filter.Value).ToUtcDateTime();
            var op = filter.Operator;
            DateTime? utcNext =
                filter.AndFilters.Count != 0 ? ((DateTime)filter.AndFilters[0].Value).ToUtcDateTime() : null;

            // https://docs.telerik.com/aspnet-core/knowledge-base/grid-date-range-filtering
            var queryFilter = new QueryFilter(filterName, op, utcValue);
            if (utcNext.HasValue)
            {
                queryFilter.AndFilters.Add(new QueryFilter(filterName, filter.AndFilters[0].Operator, utcNext.Value));
            }

            foreach (var orFilter in filter.OrFilters)
            {
                queryFilter.OrFilters.Add(new QueryFilter(filterName, orFilter.Operator,
                    ((DateTime)orFilter.Value).ToUtcDateTime()));
            }

            request.Filters!.Remove(filter);
            request.Filters.Add(queryFilter);
        }
    }
}
