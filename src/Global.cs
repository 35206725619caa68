// The application class that the pages' ApplicationInstance properties name. No Global.asax
// file: the runtime would generate a second ASP.global_asax from it.
namespace ASP {
    public class global_asax : System.Web.HttpApplication {
    }
}
