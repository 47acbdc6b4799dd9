/*
 * Declares the workflow entity types, and Levels under the BasicData namespace, as empty classes
 * with no properties, so they serve only as type names.
 */
namespace DAL.Workflow.Entities
{
    public class WfRequestType { }
    public class WFSendEmailSetup { }
    public class SubContractGroup { }
    public class WFRequestTypeGroup { }
    public class SecurityUser { }
    public class UserType { }
    public class Employee { }
    public class Section { }
    public class MobileToken { }
    public class WfTrack { }
    public class WfTrackMaxDay { }
    public class DropDownTextKinds { }
}

namespace DAL.Workflow.Entities.BasicData
{
    public class Levels { }
}
