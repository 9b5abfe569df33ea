using System.Collections.Generic;

namespace Store
{
	//"a_status" is the response code (see Response.cs)
    internal delegate void CatalogCallback(int a_status, List<StoreData> a_storeData);
}
