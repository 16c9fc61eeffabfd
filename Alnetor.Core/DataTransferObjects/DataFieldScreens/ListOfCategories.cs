/*
 * Wraps a list of standard screen categories for JSON deserialization.
 */
using System.Collections.Generic;
using Alnetor.Core.Database.Models.ScreenDefinitions.StandardScreen;

namespace Alnetor.Core.DataTransferObjects.DataFieldScreens
{
    public class ListOfCategories
    {
        public List<StandardScreenCategory> CategoryList { get; set; }
    }
}
