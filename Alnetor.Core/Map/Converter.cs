/*
 * Holds two static AutoMapper instances built by Bootstrap: one with explicit upload maps and one
 * from an empty configuration. Convert and ConvertWithUtc only forward to them, so Bootstrap has
 * to run first; until then the fields are null and any call throws NullReferenceException. Calling
 * Bootstrap again replaces both mappers.
 */
using System;
using Alnetor.Core.Database.Models.SavingsGroups;
using Alnetor.Core.DataTransferObjects.SavingsGroups.Upload;
using Alnetor.Core.Extensions;
using AutoMapper;

namespace Alnetor.Core.Map
{
    public class Converter
    {
        /// <summary>
        /// Built with the upload maps below and used only by ConvertWithUtc.
        /// </summary>
        static IMapper MapperUtc;
        static IMapper MapperNormalized;

        /// <summary>
        /// Convert with utc is used with when serializing for api uploads
        /// </summary>
        public static TTarget ConvertWithUtc<TSource, TTarget>(TSource source)
        {
            return MapperUtc.Map<TTarget>(source);
        }

        /// <summary>
        /// Convert returns a normalized object where all the underlying dates are converted to local
        /// dates. Stuff used internally should used this
        /// </summary>
        public static TTarget Convert<TSource, TTarget>(TSource source)
        {
            return MapperNormalized.Map<TTarget>(source);
        }

        /// <summary>
        /// Instantiate this during bootstrap
        /// </summary>
        public static void Bootstrap()
        {
            MapperNormalized = new MapperConfiguration(cfg =>
            {
                // don't set any special conversion on this
            }).CreateMapper();

            MapperUtc = new MapperConfiguration(cfg =>
            {
                
                #region Cycles
                // The upload Id takes the server id, not the local Guid Id, and the revision field
                // takes ServerTimeStamp passed through ToApiUniversalFormat.
                cfg.CreateMap<Cycle, CycleUploadDto>()
                   .ForMember(dest => dest.Id, opt => opt.MapFrom(src => src.IdOnServer))
                   .ForMember(dest => dest.LastMasterRevisionUTCDatetime,
                              opt => opt.MapFrom(src => src.ServerTimeStamp.ToApiUniversalFormat()));
                #endregion
                #region Cycle Data Sets
                // Cycle data sets follow the same rule: server id as Id and formatted
                // ServerTimeStamp as the revision.
                cfg.CreateMap<CycleGroupData, DataSetUploadDto>()
                   .ForMember(dest => dest.Id, opt => opt.MapFrom(src => src.IdOnServer))
                   .ForMember(dest => dest.LastMasterRevisionUTCDatetime,
                              opt => opt.MapFrom(src => src.ServerTimeStamp.ToApiUniversalFormat()));
                #endregion
                #region Fields
                // Field values send FieldId as Id; UdfData and SdfData both map from
                // StandardDefinedField the same way.
                cfg.CreateMap<StandardDefinedField, UdfData>()
                   .ForMember(dest => dest.Id, opt => opt.MapFrom(src => src.FieldId));
                   
                cfg.CreateMap<StandardDefinedField, SdfData>()
                   .ForMember(dest => dest.Id, opt => opt.MapFrom(src => src.FieldId));
                #endregion
                #region PrivateNetworks
                // Network field values likewise send FieldId as Id.
                cfg.CreateMap<NetworkDefinedFields, NdfData>()
                   .ForMember(dest => dest.Id, opt => opt.MapFrom(src => src.FieldId));
                #endregion
                #region Dates
                // Every DateTime member mapped to a string member in these maps goes through
                // ToApiUniversalFormat.
                cfg.CreateMap<DateTime, string>().ConvertUsing(d => d.ToApiUniversalFormat());
                #endregion

            })
            .CreateMapper();
        }
    }
}
