/*
 * Defines the data shapes exchanged with the document service and kept in the gather file:
 * containers, documents, permissions, a session model with its routing table, a generic page
 * wrapper and the persisted records. Folder, Project and Client extend Container, which with
 * Document extends Item. Every Item is an IDto, which is what lets it fill a PaginatedResult.
 * PaginatedResult either wraps a page already cut by its source or cuts one from a full in-memory
 * list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace DocumentServicesClient.Models
{
    /// <summary>
    /// Project and Folder constructors set this on themselves; Folders is value 0, so any Container
    /// not given a type reports Folders.
    /// </summary>
    public enum ContainerTypes
    {
        Folders,
        Projects
    }

    public enum RoleTypes
    {
        Owner,
        Contributor,
        Reviewer
    }

    public enum MemberTypes
    {
        User,
        Group,
        Firm_Group
    }

    /// <summary>
    /// Each JsonProperty name equals its C# property name, so a rename in C# still reads and writes
    /// the same JSON key.
    /// </summary>
    public class RoutingTable
    {
        [JsonProperty(PropertyName = "ACSServices")]
        public string ACSServices { get; set; }

        [JsonProperty(PropertyName = "ClientAccountingCenter")]
        public string ClientAccountingCenter { get; set; }

        [JsonProperty(PropertyName = "ClientApplication")]
        public string ClientApplication { get; set; }

        [JsonProperty(PropertyName = "ClientPayrollCenter")]
        public string ClientPayrollCenter { get; set; }

        [JsonProperty(PropertyName = "CobaltServices")]
        public string CobaltServices { get; set; }

        [JsonProperty(PropertyName = "ConnectApplication")]
        public string ConnectApplication { get; set; }

        [JsonProperty(PropertyName = "ConnectServices")]
        public string ConnectServices { get; set; }

        [JsonProperty(PropertyName = "CoreServices")]
        public string CoreServices { get; set; }

        [JsonProperty(PropertyName = "DMSPrintApplication")]
        public string DMSPrintApplication { get; set; }

        [JsonProperty(PropertyName = "DocumentServices")]
        public string DocumentServices { get; set; }

        [JsonProperty(PropertyName = "EstudioOne")]
        public string EstudioOne { get; set; }

        [JsonProperty(PropertyName = "FixedAssetsApplication")]
        public string FixedAssetsApplication { get; set; }

        [JsonProperty(PropertyName = "FixedAssetsServices")]
        public string FixedAssetsServices { get; set; }

        [JsonProperty(PropertyName = "Gather")]
        public string Gather { get; set; }

        [JsonProperty(PropertyName = "InternalNotificationServices")]
        public string InternalNotificationServices { get; set; }

        [JsonProperty(PropertyName = "InternalSecurityServices")]
        public string InternalSecurityServices { get; set; }

        [JsonProperty(PropertyName = "InternalTools")]
        public string InternalTools { get; set; }

        [JsonProperty(PropertyName = "InternalToolsServices")]
        public string InternalToolsServices { get; set; }

        [JsonProperty(PropertyName = "ProfileServices")]
        public string ProfileServices { get; set; }

        [JsonProperty(PropertyName = "SBPRServices")]
        public string SBPRServices { get; set; }

        [JsonProperty(PropertyName = "SMARTOnlineApplication")]
        public string SMARTOnlineApplication { get; set; }

        [JsonProperty(PropertyName = "SMARTOnlineServices")]
        public string SMARTOnlineServices { get; set; }

        [JsonProperty(PropertyName = "SecurityApplication")]
        public string SecurityApplication { get; set; }

        [JsonProperty(PropertyName = "SecurityServices")]
        public string SecurityServices { get; set; }

        [JsonProperty(PropertyName = "StaffAccountingApplication")]
        public string StaffAccountingApplication { get; set; }

        [JsonProperty(PropertyName = "StaffApplication")]
        public string StaffApplication { get; set; }

        [JsonProperty(PropertyName = "StaffPayrollApplication")]
        public string StaffPayrollApplication { get; set; }

        [JsonProperty(PropertyName = "TaxCenterServices")]
        public string TaxCenterServices { get; set; }

        [JsonProperty(PropertyName = "UDS")]
        public string UDS { get; set; }

        [JsonProperty(PropertyName = "UKDigitaPrototypeApplication")]
        public string UKDigitaPrototypeApplication { get; set; }

        [JsonProperty(PropertyName = "UKDigitaPrototypeServices")]
        public string UKDigitaPrototypeServices { get; set; }

        [JsonProperty(PropertyName = "USClientTaxCenterApplication")]
        public string USClientTaxCenterApplication { get; set; }

        [JsonProperty(PropertyName = "USStaffTaxApplication")]
        public string USStaffTaxApplication { get; set; }

        [JsonProperty(PropertyName = "USTaxPlatformServices")]
        public string USTaxPlatformServices { get; set; }

        [JsonProperty(PropertyName = "USTaxSampleServices")]
        public string USTaxSampleServices { get; set; }

        [JsonProperty(PropertyName = "USTaxToolApplication")]
        public string USTaxToolApplication { get; set; }

        [JsonProperty(PropertyName = "USTaxToolServices")]
        public string USTaxToolServices { get; set; }

        [JsonProperty(PropertyName = "WorkpapersApplication")]
        public string WorkpapersApplication { get; set; }

        [JsonProperty(PropertyName = "WorkpapersServices")]
        public string WorkpapersServices { get; set; }
    }
    /// <summary>
    /// Base of every folder, project, client and document; being an IDto lets any of them fill a
    /// PaginatedResult.
    /// </summary>
    public class Item : IDto
    {
        public string ParentId { get; set; }
        public Container ParentItem { get; set; }
        /// <summary>
        /// Holds the raw name; Name swaps in a display text for one stored marker.
        /// </summary>
        private string _name;
        public string Name
        {
            // The marker "|firmdocuments|" reads back as "Firm Documents" and every other value
            // passes through unchanged; since Json.NET serializes through this getter, a round
            // trip stores the display text, not the marker.
            get
            {
                if (_name == "|firmdocuments|") return "Firm Documents";
                return _name;
            }
            set => _name = value;
        }
        public string Id { get; set; }
        public User CreatedBy { get; set; }

        /// <summary>
        /// Runtime class name, so a Folder reports "Folder" even when held as an Item; being
        /// get-only, it is written to JSON but ignored on read.
        /// </summary>
        public string ItemType
        {
            get { return GetType().Name; }
        }
    }
    public class PaginatedResult<TDto> : IPaginatedResult<TDto> where TDto:IDto {
        /// <summary>
        /// Leaves every count at 0 and Items null, for a serializer to fill.
        /// </summary>
        public PaginatedResult()
        {
        }
        /// <summary>
        /// Presents a whole sequence as one page: 7 items give StartIndex 1, CurrentItemCount,
        /// TotalItems and ItemsPerPage 7, PageIndex 1 and TotalPages 1. An empty sequence still
        /// yields TotalPages 1.
        /// </summary>
        public PaginatedResult(IEnumerable<TDto> items)
        {
            var count = items.Count();
            StartIndex = 1;
            CurrentItemCount = count;
            TotalItems = count;
            Items = items;
            ItemsPerPage = count;
            PageIndex = 1;
            TotalPages = 1;
        }
        /// <summary>
        /// Wraps a page already cut by its source, with from as the 1-based page number and
        /// totalItemsCount as the size of the whole set. With 25 total, pageSize 10 and from 3:
        /// StartIndex 21, TotalPages ceiling(2.5) = 3, and CurrentItemCount is however many items
        /// were passed. A pageSize of 0 throws DivideByZeroException from the decimal division.
        /// </summary>
        public PaginatedResult(IEnumerable<TDto> items, int totalItemsCount, int pageSize, int from)
        {
            var count = items.Count();
            StartIndex = pageSize * (from - 1) + 1;
            CurrentItemCount = count;
            TotalItems = totalItemsCount;
            Items = items;
            ItemsPerPage = pageSize;
            PageIndex = from;
            TotalPages = (int)Math.Ceiling(((decimal)totalItemsCount) / ((decimal)pageSize));
        }
        /// <summary>
        /// Cuts page number from out of a full list held in memory; a sequence that is not already
        /// an IList is copied into a List once, so counting and skipping don't re-enumerate the
        /// source.
        /// </summary>
        public PaginatedResult(IEnumerable<TDto> items, int from, int pageSize)
        {
            var enumerable = items as IList<TDto> ?? items.ToList();
            // Int32.MaxValue means one page holding everything, so ItemsPerPage reports the real
            // count instead; TotalPages then works out to 1 for any non-empty list.
            ItemsPerPage = pageSize == Int32.MaxValue ? enumerable.Count : pageSize;
            PageIndex = from;
            TotalItems = enumerable.Count;
            TotalPages = (int)Math.Ceiling(((decimal)enumerable.Count) / ((decimal)pageSize));
            // An empty list gives TotalPages 0, which skips this check, so any from passes and
            // Items comes out empty.
            if (TotalPages > 0 && from > TotalPages)
                throw new ArgumentException("parameter can't be more than total pages " + TotalPages, nameof(@from));
            // Every page before the last is full and the last holds the remainder: with 25 items
            // and pageSize 10, pages 1 and 2 count 10 and page 3 counts 25 - 20 = 5.
            CurrentItemCount = from < TotalPages ? pageSize : TotalItems - (from - 1) * pageSize;
            StartIndex = pageSize * (from - 1) + 1;
            // Skip and Take are deferred, so Items reads the list each time it is enumerated; when
            // the caller's own IList was used, later changes to it show up here.
            Items = enumerable.Skip(StartIndex - 1).Take(pageSize);
        }
        
        /// <summary>
        /// StartIndex is the 1-based position, within the whole set, of the page's first item;
        /// PageIndex is the 1-based page number.
        /// </summary>
        public int CurrentItemCount { get; set; }
        public int ItemsPerPage { get; set; }
        public int StartIndex { get; set; }
        public int TotalItems { get; set; }
        public int PageIndex { get; set; }
        public int TotalPages { get; set; }
        public IEnumerable<TDto> Items { get; set; }
    }
    /// <summary>
    /// TDto is covariant, which the get-only Items allows, so an IPaginatedResult&lt;Folder&gt; can
    /// be used where an IPaginatedResult&lt;Item&gt; is expected.
    /// </summary>
    public interface IPaginatedResult<out TDto>  where TDto:IDto {
        int CurrentItemCount { get; set; }
        int ItemsPerPage { get; set; }
        int StartIndex { get; set; }
        int TotalItems { get; set; }
        int PageIndex { get; set; }
        int TotalPages { get; set; }
        IEnumerable<TDto> Items { get; }
    }
    /// <summary>
    /// The constructor tags the container as a project; deserialization runs it first, then any
    /// ContainerType in the JSON overwrites it.
    /// </summary>
    public class Project : Container
    {
        public Project()
        {
            ContainerType = ContainerTypes.Projects;
        }

        public string ProductType { get; set; }

        public string PrimaryAssociationId { get; set; }

        public string PrimaryAssociationType { get; set; }

        public string PrimaryAssociationName { get; set; }

        public int ProcessingYear { get; set; }

        public DateTime? ProcessingPeriod { get; set; }
    }
    public class UsageStats
    {
        public double Used { get; set; }
        public double MaxLimit { get; set; }
    }
    public class User
    {
        public string UserGuid { get; set; }
        public bool IsCurrentUser { get; set; }
        public string LastName { get; set; }
        public string FirstName { get; set; }
    }
    /// <summary>
    /// Empty marker that PaginatedResult and IPaginatedResult require of their element type.
    /// </summary>
    public interface IDto
    {
    }
    /// <summary>
    /// HasChildren is its own flag, not derived from Children, and Children stays null until
    /// assigned, so either can be set without the other.
    /// </summary>
    public class Container : Item
    {
        public ContainerTypes ContainerType { get; set; }
        public bool HasChildren { get; set; }
        public List<Item> Children { get; set; }
    }
    public class Folder : Container
    {
        public Folder()
        {
            ContainerType = ContainerTypes.Folders;
        }
    }
    /// <summary>
    /// No constructor sets ContainerType, so a Client keeps Folders, the enum's default, unless one
    /// is assigned or deserialized.
    /// </summary>
    public class Client : Container
    {
        public string Code { get; set; }
    }
    public class Document : Item
    {
        /// <summary>
        /// The comma-separated ids of the document's ancestors, set while gathering.
        /// </summary>
        public string ParentPath { get; set; }
        public long OriginalItemSize { get; set; }
    }
    /// <summary>
    /// Data is null when the call was refused or failed.
    /// </summary>
    public class DmsResponse<T>
    {
        public T Data { get; set; }
    }
    public class ContainerPermissionsResponse
    {
        public List<ContainerMember> Members { get; set; }
    }
    /// <summary>
    /// One member with access to a container: a user, group or firm group, holding an owner,
    /// contributor or reviewer role.
    /// </summary>
    public class ContainerMember
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public MemberTypes MemberType { get; set; }
        public RoleTypes RoleType { get; set; }
    }
    public class SessionBindings
    {
        /// <summary>
        /// Starts as an empty dictionary, so a freshly built instance needs no null check before
        /// lookups.
        /// </summary>
        public Dictionary<string, string> ApplicationConfiguration { get; set; } = new Dictionary<string, string>();
    }
    /// <summary>
    /// Both expiry times are nullable, so a missing value stays null instead of becoming
    /// DateTime.MinValue.
    /// </summary>
    public class BlueMoonSessionModel
    {
        public string ExpiresReason { get; set; }
        public string LongToken { get; set; }
        public DateTime? OrphanExpiresDateTime { get; set; }
        public string PrismGuid { get; set; }
        public string ProductName { get; set; }
        public string SeamlessAuthenticationToken { get; set; }
        public SessionBindings SessionBindings { get; set; }
        public DateTime? SessionExpiresDateTime { get; set; }
        public string SessionId { get; set; }
        public string Site { get; set; }
        public string Status { get; set; }
    }
    /// <summary>
    /// A root folder or client as stored in the gather file. The container itself is not stored:
    /// its tree is written apart at Offset, and a resume rebuilds the container from these fields.
    /// </summary>
    public class PersistedDataObject
    {
        public string Id { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Written as the runtime class name, such as PersistedRoot or PersistedClient; being
        /// get-only it is not read back.
        /// </summary>
        public string ItemType => GetType().Name;
        /// <summary>
        /// Kept out of the JSON, so it is null on any instance read from the gather file.
        /// </summary>
        [JsonIgnore]
        public Container Container { get; set; }
        public int DocumentCount { get; set; }
        public long DocumentSize { get; set; }
        public long Offset { get; set; }
    }
    public class PersistedRoot : PersistedDataObject
    {
        /// <summary>
        /// Records whether the root was a folder or a project container.
        /// </summary>
        public ContainerTypes ContainerType { get; set; }
    }
    public class PersistedClient : PersistedDataObject
    {
        public string Code { get; set; }
    }
    public class PersistedData
    {
        /// <summary>
        /// Neither list has an initializer, so each is null unless assigned or present in the JSON.
        /// </summary>
        public List<PersistedClient> Clients { get; set; }
        public List<PersistedRoot> RootFolders { get; set; }
    }
}
