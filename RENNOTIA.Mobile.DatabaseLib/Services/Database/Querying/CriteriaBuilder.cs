/*
 * Accumulates SQL condition text and a list of values that matches its ? placeholders in order.
 * Where adds the WHERE keyword, and DataAccess passes Values as the query parameters. Join decides
 * whether a conjunction is written. The _groupStart flag suppresses it for the first condition
 * overall and right after an opening bracket.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using RENNOTIA.Mobile.DatabaseLib.Enums;

namespace RENNOTIA.Mobile.DatabaseLib.Services.Database.Querying
{
    /// <summary>
    /// Builds a WHERE clause with brackets; every value goes in as a parameter.
    /// </summary>
    public class CriteriaBuilder
    {
        private readonly StringBuilder _where = new StringBuilder();
        private readonly List<object> _values = new List<object>();
        private bool _groupStart = true;

        public static CriteriaBuilder New()
        {
            return new CriteriaBuilder();
        }

        public CriteriaBuilder Add(string field, object value, ConjunctionsEnum conjunction = ConjunctionsEnum.And,
            Operators @operator = Operators.Equals, bool caseSensitive = true)
        {
            Join(conjunction);
            _where.Append(field).Append(caseSensitive ? "" : " COLLATE NOCASE");
            if (@operator == Operators.In)
            {
                // In expects a string[] and gives each item its own placeholder, so three items
                // give " IN (?, ?, ?)" and add three values.
                var items = (string[]) value;
                _where.Append(" IN (").Append(string.Join(", ", items.Select(a => "?"))).Append(")");
                _values.AddRange(items);
            }
            else
            {
                _where.Append(@operator == Operators.NotEquals ? " <> ?" : @operator == Operators.GreaterThan ? " > ?" : " = ?");
                _values.Add(value);
            }
            return this;
        }

        public CriteriaBuilder OpenBracket(ConjunctionsEnum conjunction = ConjunctionsEnum.And)
        {
            Join(conjunction);
            _where.Append("(");
            _groupStart = true;
            return this;
        }

        public CriteriaBuilder CloseBracket()
        {
            _where.Append(")");
            return this;
        }

        private void Join(ConjunctionsEnum conjunction)
        {
            // Only Or writes OR; both And and None write AND once a condition precedes.
            if (!_groupStart)
                _where.Append(conjunction == ConjunctionsEnum.Or ? " OR " : " AND ");
            _groupStart = false;
        }

        /// <summary>
        /// An empty builder yields no WHERE clause, so GetMany selects every row.
        /// </summary>
        internal string Where => _where.Length == 0 ? "" : " WHERE " + _where;

        internal object[] Values => _values.ToArray();
    }
}
