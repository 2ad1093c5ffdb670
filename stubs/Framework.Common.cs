// Stand-in for the maker's GALREVAN.Framework.Common package, which no registry serves:
// paging request and result, and the object mapping helpers, handing on to AutoMapper.
using System.Collections.Concurrent;
using AutoMapper;

namespace GALREVAN.Framework.Common
{
    public class PaginationRequest
    {
        public int? CurrentPage { get; set; }
        public int? PageSize { get; set; }
        public string Sort { get; set; }
        public List<string> ListTextSearch { get; set; }
    }

    public class Pagination<T>
    {
        public IEnumerable<T> Content { get; set; } = new List<T>();
        public IEnumerable<T> Collection { get => Content; set => Content = value; }
        public int CurrentPage { get; set; }
        public int PageSize { get; set; }
        public int TotalPages { get; set; }
        public int TotalRecords { get; set; }
        public int NumberOfRecords { get; set; }
    }

    public static class AutoMapperUtils
    {
        private static readonly ConcurrentDictionary<(Type, Type, bool), IMapper> Mappers = new();

        public static IMapper GetIgnoreNullMapper<TSource, TDest>() => GetMapper<TSource, TDest>(true);

        private static IMapper GetMapper<TSource, TDest>(bool ignoreNull) =>
            Mappers.GetOrAdd((typeof(TSource), typeof(TDest), ignoreNull), _ => new MapperConfiguration(cfg =>
            {
                var map = cfg.CreateMap<TSource, TDest>();
                if (ignoreNull)
                    map.ForAllMembers(o => o.Condition((src, dest, srcMember) => srcMember != null));
            }).CreateMapper());

        public static TDest AutoMap<TSource, TDest>(TSource source) => GetMapper<TSource, TDest>(false).Map<TSource, TDest>(source);

        public static Pagination<TDest> AutoMap<TSource, TDest>(Pagination<TSource> source) => new Pagination<TDest>
        {
            Content = source.Content?.Select(AutoMap<TSource, TDest>).ToList(),
            CurrentPage = source.CurrentPage,
            PageSize = source.PageSize,
            TotalPages = source.TotalPages,
            TotalRecords = source.TotalRecords,
            NumberOfRecords = source.NumberOfRecords
        };
    }

    public static class ObjectExtensions
    {
        public static TDest AutoMap<TSource, TDest>(this TSource source) => AutoMapperUtils.AutoMap<TSource, TDest>(source);

        public static Pagination<TDest> AutoMap<TSource, TDest>(this Pagination<TSource> source) => AutoMapperUtils.AutoMap<TSource, TDest>(source);

        public static object GetPropValue(this object source, string propertyName) =>
            source.GetType().GetProperty(propertyName)?.GetValue(source);
    }
}
