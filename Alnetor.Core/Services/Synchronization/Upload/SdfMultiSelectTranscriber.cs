using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Alnetor.Core.Database.Models.SavingsGroups;
using Alnetor.Core.Enums.Screens;
using Alnetor.Core.InversionOfControl;
using Alnetor.Core.Services.SavingsGroups.DataFieldScreens;
using Alnetor.Core.Services.SavingsGroups.DataFieldScreens.ScreenDefiners;

namespace Alnetor.Core.Services.Synchronization.Upload
{
    /// <summary>
    /// Turns stored option numbers in multi-select field values into their display text; values are
    /// rewritten in place on the passed list.
    /// </summary>
    internal class SdfMultiSelectTranscriber : ServicesBase
    {
        private const string FieldTypeMultiSelect = "select";

        /// <summary>
        /// Cached after the first successful load and reused for every later field; never refreshed
        /// for the life of this instance.
        /// </summary>
        private List<Alnetor.Core.Database.Models.ScreenDefinitions.StandardScreen.StandardScreenDataField> _multiSelectFields = null;

        private IDataFieldScreensService DataFieldsService = Ioc.Resolve<IDataFieldScreensService>();

        /// <summary>
        /// Determine if the field is a multi select
        /// </summary>
        /// <param name="sdf"></param>
        /// <returns></returns>
        private async Task<bool> IsMultiSelect(StandardDefinedField sdf)
        {
            // If the screen fields load as null, the cache stays null and this block runs again on
            // the next call.
            if (_multiSelectFields == null)
            {
                var sdService = new StandardScreensDefiner(ScreenType.Sdf);
                _multiSelectFields = await sdService.GetScreenFieldsAsync();

                if (_multiSelectFields != null)
                {
                    _multiSelectFields = _multiSelectFields
                        .Where(a => a.FieldTypeId == FieldTypeMultiSelect)
                        .ToList();
                }
            }

            // When the screen fields come back null, no field counts as a multi select.
            return _multiSelectFields != null && _multiSelectFields.Any(a => a.IdOnServer == sdf.FieldId);
        }

        /// <summary>
        /// This method sets the value property on multi select SDFs with the display values from the server
        /// For multi select SDFs the actual value sent is a string of ints separated by ",", this method
        /// glues the display values together
        /// This is necessary in order to do a join upload with SDF fields, the SDFs don't get uploaded to the server
        ///     as SDF objects but just as the value, so we have to get this into a clean state
        /// </summary>
        /// <param name="sdfList"></param>
        /// <returns></returns>
        public async Task Transcribe(List<StandardDefinedField> sdfList)
        {
            foreach (var sdf in sdfList)
            {
                // The first call loads and filters the screen fields; later calls reuse the cached
                // list.
                if (!await IsMultiSelect(sdf))
                {
                    continue;
                }

                // Null or empty values are left as they are, so an unanswered field stays
                // unanswered rather than becoming empty text.
                if (string.IsNullOrEmpty(sdf.Value))
                {
                    continue;
                }

                var options = await DataFieldsService.GetFieldOptionListAsync(ScreenType.Sdf, sdf.FieldId);

                // Split keeps empty entries, so "1,,3" yields three parts; the empty one matches
                // no option.
                var val = sdf.Value.Split(',');
                sdf.Value = string.Empty;
                foreach (var intVal in val)
                {
                    // An option number with no matching key gives the default pair, and its text
                    // is added as empty.
                    var keyVal = options.FirstOrDefault(a => a.Key.ToString() == intVal);
                    sdf.Value += keyVal.Value + ", ";
                }

                // Strips the trailing separator; for example "Seeds, Tools, " becomes "Seeds,
                // Tools". A value whose parts all have empty text ends up as an empty string.
                sdf.Value = sdf.Value.TrimEnd(' ', ',');
            }
        }
    }
}
