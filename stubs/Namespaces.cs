// Stand-in for namespaces of the maker's packages that the project imports but takes nothing from.
// An empty namespace is not seen from another assembly, so this file is compiled into the project that imports them.
namespace GALREVAN.Framework.Common.Extensions { }
namespace GALREVAN.Framework.Common.Helpers { }
namespace GALREVAN.Framework.Models { }
namespace GALREVAN.Framework.Entities.Entities { }
namespace GALREVAN.Framework.Business.Interceptors { }
namespace GALREVAN.Framework.Business.Contexts { }
namespace GALREVAN.Metadata.Models { }
namespace GALREVAN.Metadata.Models.Extensions { }
