// Namespaces that some files import with a using line but whose types this program never uses
// (print, COM, external process and JSON helpers of the main product). They are declared here,
// empty, so that those using lines resolve.
namespace FgwJsonDataContract { }
namespace RPAAUTO { }
namespace FgwCloudPrint { }
namespace ExternalProcess { }
namespace PrintLocalComFB { }
namespace Interop { }
