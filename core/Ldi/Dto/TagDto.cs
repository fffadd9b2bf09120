/*
 * Tag transfer object with a long id and label, mapped from the Tag entity by ABP's AutoMapper
 * attribute.
 */
using Abp.Application.Services.Dto;
using Abp.AutoMapper;
using Peltafen.Compliance.LdiModule;

namespace Peltafen.Compliance.Ldi.Dto
{
    [AutoMapFrom(typeof(Tag))]
    public class TagDto : EntityDto<long>
    {
        public string Label { get; set; }
    }
}
