/*
 * Kinds of report value numbered 0 to 5; PercentageInteger is the default 0.
 */
using System;

namespace Alnetor.Core.Services.Reports
{
    public enum ReportValueType
    {
        PercentageInteger = 0,
        Money,
        Text,
        Integer,
        Decimal,
        PercentageDecimal
    }
}
