/*
 * Front catalog queries: the group tree, the products of one category and a single product by id.
 * ServiceKnownType registers FrontProductEntity with the serializer.
 */
using Oblano.Shared.Contracts.Data.Resto;
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading.Tasks;

namespace Oblano.Shared.Contracts.Resto {
	[ServiceContract]
	[ServiceKnownType(typeof(FrontProductEntity))]
	public interface IFrontAssortmentService {

		[OperationContract]
		Task<IEnumerable<FrontGroupEntity>> GetCatalogStructure();

		[OperationContract]
		Task<IEnumerable<FrontProductEntity>> GetCategoryContent(Guid category);
		
		[OperationContract]
		Task<FrontProductEntity> GetFrontProduct(Guid id);
		
	}
}
