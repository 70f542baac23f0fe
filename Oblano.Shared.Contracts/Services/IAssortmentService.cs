/*
 * The same three catalog operations as IFrontAssortmentService, with identical signatures,
 * declared as a separate contract.
 */
using Oblano.Shared.Contracts.Data;
using Oblano.Shared.Contracts.Data.Resto;
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading.Tasks;

namespace Oblano.Shared.Contracts.Services {
	[ServiceContract]
	public interface IAssortmentService {

		[OperationContract]
		Task<IEnumerable<FrontGroupEntity>> GetCatalogStructure();

		[OperationContract]
		Task<IEnumerable<FrontProductEntity>> GetCategoryContent(Guid category);

		[OperationContract]
		Task<FrontProductEntity> GetFrontProduct(Guid id);
	}
}
