/*
 * Configures AutoMapper conversions in both directions between the Folder and PersistedRoot models
 * and between the Client and PersistedClient models. Going to the persisted form, the whole source
 * object is placed in Container and the size, count and offset members are left unmapped. Coming
 * back, the tree links and the creator are left unset, and HasChildren is worked out from Offset.
 */
using AutoMapper;

namespace DocumentServicesExportAll
{
    public class AutoMapperProfile: Profile
    {
        public AutoMapperProfile()
        {
            CreateMap<DocumentServicesClient.Models.Folder, DocumentServicesClient.Models.PersistedRoot>()
                .ForMember(dest => dest.Container, m =>
                {
                    // Container receives the whole Folder, so AutoMapper converts the Folder
                    // object itself to Container's type instead of copying one matching property.
                    m.MapFrom(src => src);
                })
                .ForMember(dest => dest.DocumentSize, m =>
                {
                    // DocumentSize, DocumentCount and Offset are ignored so configuration
                    // validation accepts them without a source; they are not filled from the
                    // Folder.
                    m.Ignore();
                })
                .ForMember(dest => dest.DocumentCount, m =>
                {
                    m.Ignore();
                })
                .ForMember(dest => dest.Offset, m =>
                {
                    m.Ignore();
                })
                ;
            // Members not listed here are copied by matching name from the persisted root.
            CreateMap<DocumentServicesClient.Models.PersistedRoot, DocumentServicesClient.Models.Folder>()
                .ForMember(dest => dest.Children, m =>
                {
                    m.Ignore();
                })
                .ForMember(dest => dest.CreatedBy, m =>
                {
                    m.Ignore();
                })
                .ForMember(dest => dest.ParentId, m =>
                {
                    m.Ignore();
                })
                .ForMember(dest => dest.ParentItem, m =>
                {
                    m.Ignore();
                })
                .ForMember(dest => dest.HasChildren, m =>
                {
                    // HasChildren is true only for a positive Offset: Offset 3 gives true, while 0
                    // or -1 gives false.
                    m.MapFrom(src => src.Offset > 0);
                })
                ;
            // Follows the same pattern as the Folder-to-PersistedRoot map.
            CreateMap<DocumentServicesClient.Models.Client, DocumentServicesClient.Models.PersistedClient>()
                .ForMember(dest => dest.Container, m =>
                {
                    m.MapFrom(src => src);
                })
                .ForMember(dest => dest.DocumentSize, m =>
                {
                    m.Ignore();
                })
                .ForMember(dest => dest.DocumentCount, m =>
                {
                    m.Ignore();
                })
                .ForMember(dest => dest.Offset, m =>
                {
                    m.Ignore();
                })
                ;
            CreateMap<DocumentServicesClient.Models.PersistedClient, DocumentServicesClient.Models.Client>()
                .ForMember(dest => dest.Children, m =>
                {
                    m.Ignore();
                })
                .ForMember(dest => dest.ContainerType, m =>
                {
                    // Unlike the PersistedRoot-to-Folder map, ContainerType is also ignored here,
                    // so it is not filled from the persisted client.
                    m.Ignore();
                })
                .ForMember(dest => dest.CreatedBy, m =>
                {
                    m.Ignore();
                })
                .ForMember(dest => dest.ParentId, m =>
                {
                    m.Ignore();
                })
                .ForMember(dest => dest.ParentItem, m =>
                {
                    m.Ignore();
                })
                .ForMember(dest => dest.HasChildren, m =>
                {
                    // Follows the same Offset rule as for folders: Offset 0 maps to false.
                    m.MapFrom(src => src.Offset > 0);
                })
                ;
        }
    }
}
