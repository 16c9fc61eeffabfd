/*
 * Applies a caller-supplied filter expression to a copy of a list. Empty filter text returns the
 * whole copy. Errors are logged, and the method then returns null.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

using Alnetor.Core.Extensions;
using Alnetor.Core.InversionOfControl;
using Alnetor.Core.Services.Logging;

namespace Alnetor.Core.Helpers
{
    public class ListFilterHelper<TListType>
    {
        /// <summary>
        /// Overwritten on each GetFilteredList call with a fresh copy of the list passed in.
        /// </summary>
        private List<TListType> _originalList;

        /// <summary>
        /// Takes the filter text and the copied list and returns the filtered list.
        /// </summary>
        private readonly Expression<Func<string, List<TListType>, List<TListType>>> _filterExpr;

        private readonly ILoggingService logger =
            Ioc.Resolve<ILoggingService>();

        public ListFilterHelper(Expression<Func<string, List<TListType>, List<TListType>>> filterExpr)
        {
            _filterExpr = filterExpr;
        }

        public List<TListType> GetFilteredList(List<TListType> fullList, string filter)
        {
            // Make a copy so that we are not updating the original list
            _originalList = fullList.GetCopy();
            try
            {
                if (string.IsNullOrEmpty(filter))
                {
                    // A null fullList gives a null copy, which is returned as is here.
                    return _originalList;
                }
                // The expression is compiled again on every call before it is invoked.
                return _filterExpr.Compile()(filter, _originalList);
            }
            catch (Exception exception)
            {
                logger.Exception(exception);
            }

            // Reached only after an exception, so callers must handle a null result.
            return null;
        }
    }
}
