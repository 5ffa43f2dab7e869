/*
 * Pins the utils conversions the form relies on: date text from the form is read day first, and
 * year-first text with slashes is read too. ID numbers give a birth date whose century the method
 * chooses, ages count whole years up to the birthday, and decimals gain a prefix and two places
 * unless the prefix is switched off.
 */
using System;
using framework_library;
using Xunit;

namespace Tests
{
    /// <summary>The library rules the form's save and view rest on.</summary>
    public class LibraryTests
    {
        [Fact]
        public void DatesFromTheFormAndFromAnIdNumber()
        {
            Assert.Equal(new DateTime(2021, 3, 5), utils.formatStringToDate("05/03/2021"));
            Assert.Equal(new DateTime(1970, 1, 1), utils.formatStringToDate("1970" + "/01/01"));
            Assert.Equal(new DateTime(1980, 1, 1), utils.FormatBirthdayFromID("8001015009087"));
            Assert.Equal(new DateTime(2005, 3, 12), utils.FormatBirthdayFromID("0503125009087"));
            // One day before the birthday the age is still one year less: 43, then 44 on the day
            // itself.
            Assert.Equal(43, utils.FormatAge(new DateTime(1980, 6, 15), new DateTime(2024, 6, 14)).years);
            Assert.Equal(44, utils.FormatAge(new DateTime(1980, 6, 15), new DateTime(2024, 6, 15)).years);
        }

        [Fact]
        public void DecimalsShowWithTwoPlacesAndParseBackWithoutThePrefix()
        {
            Assert.Equal("R 1,234.50", utils.returnFormattedDecimal("1234.5"));
            // Without the prefix, the formatted text parses back to the same decimal.
            Assert.Equal(1234.5m, decimal.Parse(utils.returnFormattedDecimal("1234.5", prefix: false)));
            // Text that is not a number comes back unchanged.
            Assert.Equal("abc", utils.returnFormattedDecimal("abc"));
        }
    }
}
