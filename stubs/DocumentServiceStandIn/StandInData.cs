// A stand-in for the document management service and its sign-in, for trying the program on this
// machine: the data file that the stand-in computes its answers from.
using System;
using System.Collections.Generic;
using DocumentServicesClient.Models;

namespace DocumentServiceStandIn
{
    public class StandInData
    {
        public List<StandInUser> Users { get; set; } = new List<StandInUser>();
        public List<Client> Clients { get; set; } = new List<Client>();
        public List<StandInProject> Projects { get; set; } = new List<StandInProject>();
        public List<StandInFolder> RootFolders { get; set; } = new List<StandInFolder>();
        public List<StandInPermissions> Permissions { get; set; } = new List<StandInPermissions>();
        public double StorageLimit { get; set; }
    }

    public class StandInUser
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        public string CompanyId { get; set; }
        public string UserId { get; set; }
        public string ContactId { get; set; }
    }

    public class StandInFolder
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public User CreatedBy { get; set; }
        public List<StandInFolder> Folders { get; set; } = new List<StandInFolder>();
        public List<StandInDocument> Documents { get; set; } = new List<StandInDocument>();
    }

    public class StandInProject : StandInFolder
    {
        public string ProductType { get; set; }
        public string PrimaryAssociationId { get; set; }
        public string PrimaryAssociationType { get; set; }
        public string PrimaryAssociationName { get; set; }
        public int ProcessingYear { get; set; }
        public DateTime? ProcessingPeriod { get; set; }
    }

    public class StandInDocument
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Content { get; set; }
        public User CreatedBy { get; set; }
    }

    /// <summary>
    /// Who may use the container of this type and id.
    /// </summary>
    public class StandInPermissions : ContainerPermissionsResponse
    {
        public ContainerTypes ContainerType { get; set; }
        public string ContainerId { get; set; }
    }
}
