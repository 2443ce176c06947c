/*
 * Gives cached access to category listings through a data provider resolved by name. The provider
 * is looked up first in MCache, then created by ProviderManager and stored back. Each page of
 * results is cached under a key built from every query argument.
 */
using Meta.Web;
using Meta;
using Meta.Web.Configuration;
using Meta.Web.Security;
using Meta.Passport;
using Meta.Web.Common;
namespace FendeVo.CategoryMessage
{   
    public class CategoryAccess
    {   
        public static readonly string DataProviderName= "ContentDataProvider";
        
        private static ICategoryDataProvider _defaultInstance = null;

        public static ICategoryDataProvider Instance()
        {
            if(_defaultInstance == null)
                CreateDefaultProvider();
            return _defaultInstance;
        }
		
        private static void CreateDefaultProvider()
        {   
            // A provider already cached under DataProviderName is reused before ProviderManager is
            // asked for a new one.
            _defaultInstance =  MCache.Get(DataProviderName) as ICategoryDataProvider;
            if(_defaultInstance == null)
            {
                _defaultInstance =  ProviderManager.Instance(DataProviderName) as ICategoryDataProvider;
                MCache.Max(DataProviderName,_defaultInstance );
            }
        }

        public static ObjectSet GetCategories(int sortId,int location,int pageIndex,int pageSize,SortOrder sortOrder)
        {
            // Every argument is part of the key, so sortId 3, location 0, page 1, size 20 and the
            // same query with page 2 are cached separately.
            string key=string.Format("contents-Downloads-{0}-{1}-{2}-{3}-{4}",sortId,location,pageIndex,pageSize,sortOrder.ToString()) ;
            ObjectSet objs = MCache.Get(key) as ObjectSet;
            
            if(objs==null)
            {
                objs= Instance().GetCategories(sortId,location,pageIndex,pageSize,sortOrder);                
                MCache.Insert(key,objs);
            }
            return objs;
        }
    }
    public interface ICategoryDataProvider
    {   
        ObjectSet GetCategories(int sortId, int location, int pageIndex,int pageSize, SortOrder sortOrder);
    }    
}
