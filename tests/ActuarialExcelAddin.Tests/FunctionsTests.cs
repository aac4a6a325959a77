/*
 * Tests each worksheet function by typing a formula in Sheet1!A1 through the fixture's Eval and
 * comparing what the cell then shows with a value worked out in C# or read from a small made-up
 * table. A data workbook must be built and opened before the formulas that read it: Book writes
 * extra sheets into a file first, and DataBook writes the last sheet and opens the file beside
 * book.xlsx. Q gives the closed-form mortality rates behind the Qx sheet, so the expected survival
 * products can be computed here without the add-in. Each test starts from a fresh fixture, and
 * tests never run in parallel.
 */
using System;
using System.Linq;
using Xunit;

namespace ActuarialExcelAddin.Tests
{
    /// <summary>
    /// The worksheet functions, typed in a cell as a user would, with the maker's data workbooks replaced by small made-up ones.
    /// </summary>
    public class FunctionsTests : HostFixture
    {
        /// <summary>
        /// The name CPPStat covers both rows, with the year first, so CPP(2020,1) reads the second
        /// cell of the 2020 row (58700) and CPP(2021,2) reads the third cell of the 2021 row
        /// (14445).
        /// </summary>
        void StatBook() => DataBook("Belvevel Stat.xlsm", "CPPStat", new[]
        {
            new object[] { 2020, 58700, 14110 },
            new object[] { 2021, 61600, 14445 },
        }, "CPPStat", "A1:C2");

        /// <summary>
        /// The rate grows by a factor of e^0.08 a year and is capped at 1. For example, at age 60
        /// for sex 1 it is 0.0005·e^4.8 ≈ 0.0608, and it reaches the cap from age 96 for sex 1 and
        /// from age 102 for sex 2.
        /// </summary>
        static double Q(int age, int sex) => Math.Min(1, (sex == 1 ? 0.0005 : 0.0003) * Math.Exp(0.08 * age));

        // With the projection scales: ECH_AA (one column a sex, 1994 to 1994) and CPM_B (three years a sex, 2000 to 2002, on its own sheet)
        void QxBook() => DataBook("Belvevel Qx.xlsm", "Qx",
            Enumerable.Range(1, 120).Select(a => new object[] { Q(a, 1), Q(a, 2), 0.01, 0.02, a == 1 ? 1994 : a == 2 ? 2000 : (object)null, a == 1 ? 1994 : a == 2 ? 2002 : (object)null }).ToArray(),
            "UP94ICAQ1", "A1:A120", "UP94ICAQ2", "B1:B120", "ECH_AA1", "C1:C120", "ECH_AA2", "D1:D120", "ECH_AAStart", "E1", "ECH_AAEnd", "F1", "CPM_BStart", "E2", "CPM_BEnd", "F2");

        [Fact]
        public void AddInOpen_ErrorShowsValue()
        {
            Assert.Equal("#VALUE!", Eval("=CPP(2020,1)"));   // no statistics workbook open
            StatBook();
            Assert.Equal("#VALUE!", Eval("=CPP(2031,1)"));   // a year the table lacks
            Assert.Equal(true, Eval("=ISERROR(CPP(2031,1))"));   // an error value, not its text
        }

        [Fact]
        public void Dates()
        {
            Assert.Equal(new DateTime(2021, 1, 31).AddDays(183).ToOADate(), Eval("=AddDate(DATE(2020,1,31),1.5)"));  // half a year: 365.25 / 2 days
            // May 31 2020 is a Sunday and May 30 a Saturday, so with TRUE the expected day moves
            // back to Friday the 29th.
            Assert.Equal(new DateTime(2020, 5, 29).ToOADate(), Eval("=LastDayOfMonth(DATE(2020,5,10),TRUE)"));
            Assert.Equal(2.0, Eval("=zDur(DATE(2018,3,1),DATE(2020,3,1))"));
            Assert.Equal(1 + 1 / 365.0, (double)Eval("=zDur(DATE(2020,2,29),DATE(2021,3,1))"), 6);   // the anniversary in 2021: February 28
            Assert.Empty(Dialogs.Answer(() => Assert.Equal(43831.0, Eval("=CleanDate(43831)"))));   // no dialog while Excel calculates
        }

        [Fact]
        public void Annuities_CertainIsMonthlyDue()
        {
            double v = 1 / 1.05;
            // 120 monthly payments of 1/12, the first at time 0, each discounted by v^(k/12).
            double expected = Enumerable.Range(0, 120).Sum(k => Math.Pow(v, k / 12.0)) / 12;
            Assert.Equal(expected, (double)Eval("=CERTAIN(0.05,10)"), 9);
            QxBook();   // indexed from the 5th monthly payment when the first index age is 3.36 or 3.6 payments away
            // 0.28 and 0.3 of a year are 3.36 and 3.6 monthly payments, so both ages should start
            // indexing at the same payment and give equal values.
            Assert.Equal(Eval("=JS(60,LX(1),0.05,,,,,,,0.02,60.3)"), Eval("=JS(60,LX(1),0.05,,,,,,,0.02,60.28)"));
            Assert.Equal(Eval("=JL(0.05,60,LX(1),60,LX(2),,,,0.02,60.3)"), Eval("=JL(0.05,60,LX(1),60,LX(2),,,,0.02,60.28)"));
        }

        [Fact]
        public void MortalityTables_TpxFromTheQxRates()
        {
            // Written into the Qx file before QxBook adds its own sheet and opens it. For each
            // age, CPM_B1 holds 0.01, 0.02, 0.03 for 2000 to 2002, and CPM_B2 holds 0.03, 0.04,
            // 0.05.
            Book(System.IO.Path.Combine(dir, "Belvevel Qx.xlsm"), "CPM_B", Enumerable.Range(1, 120).Select(a => new object[] { 0.01, 0.02, 0.03, 0.03, 0.04, 0.05 }).ToArray(), "CPM_B1", "A1:C120", "CPM_B2", "D1:F120");
            QxBook();
            // Survival for 10 years from age 60 is the product of (1 − q) over ages 61 to 70.
            double expected = Enumerable.Range(61, 10).Aggregate(1.0, (p, a) => p * (1 - Q(a, 1)));
            Assert.Equal(expected, (double)Eval("=TPX(60,LX(1),10)"), 12);
            double unisex = Enumerable.Range(61, 10).Aggregate(1.0, (p, a) => p * (1 - (0.75 * Q(a, 1) + 0.25 * Q(a, 2))));
            Assert.Equal(unisex, (double)Eval("=TPX(60,LX(1.25),10)"), 12);
            // The blended improvement is 0.75·0.01 + 0.25·0.02 = 0.0125 a year, applied over the
            // 10 years from 1994 to 2004.
            double projected = Enumerable.Range(61, 10).Aggregate(1.0, (p, a) => p * (1 - (0.75 * Q(a, 1) + 0.25 * Q(a, 2)) * Math.Pow(1 - 0.0125, 10)));
            Assert.Equal(projected, (double)Eval("=TPX(60,LX(1.25,,,,TRUE,,,2004),10)"), 12);
            // 2000 to 2003: the rates of 2001, then 2002 twice, halfway between the sexes
            double mp = Enumerable.Range(61, 10).Aggregate(1.0, (p, a) => p * (1 - (0.5 * Q(a, 1) + 0.5 * Q(a, 2)) * (1 - 0.03) * Math.Pow(1 - 0.04, 2)));
            // Blending half and half gives (0.02 + 0.04)/2 = 0.03 for 2001 and (0.03 + 0.05)/2 =
            // 0.04 for 2002.
            Assert.Equal(mp, (double)Eval("=TPX(60,LX(1.5,,,,TRUE,\"CPM_B\",2000,2003),10)"), 12);
        }

        [Fact]
        public void CanadianStatistics_Cpp()
        {
            StatBook();
            Assert.Equal(58700.0, Eval("=CPP(2020,1)"));
            Assert.Equal(14445.0, Eval("=CPP(2021,2)"));
            // A year before the table gives 0, whereas a year after it (2031 in the first test)
            // gives #VALUE!.
            Assert.Equal(0.0, Eval("=CPP(1800,1)"));
        }

        [Fact]
        public void Earnings_BestAverage()
        {
            host.Type("Sheet1!B1=10");
            host.Type("Sheet1!B2=40");
            host.Type("Sheet1!B3=30");
            host.Type("Sheet1!B4=20");
            // The two largest of 10, 40, 30 and 20 are 40 and 30, which average 35.
            Assert.Equal(35.0, Eval("=BestAverageEarnings(2,0,B1:B4)"));
        }

        [Fact]
        public void Vectors_ScalMulThenSum()
        {
            host.Type("Sheet1!B1=1");
            host.Type("Sheet1!B2=2");
            host.Type("Sheet1!B3=4");
            // Doubling gives 2, 4 and 8, which sum to 14.
            Assert.Equal(14.0, Eval("=VecSum(ScalMul(B1:B3,2))"));
        }

        [Fact]
        public void StringsAndFormats()
        {
            Assert.Equal("John Doe", Eval("=InvName(\"Doe, John\")"));
            Assert.Equal("John Doe", Eval("=InvName(\"Doe; John\",\";\")"));
            Assert.Equal("Emile", Eval("=CleanString(\"Émile!\")"));
        }

        [Fact]
        public void UserStatistics_YearlyStat()
        {
            DataBook("my_garmerex.xlsm", "yearly", new[]
            {
                new object[] { "StatNo", 7 },
                new object[] { "Name", "Bonus" },
                new object[] { "Info Type", "real number" },
                new object[] { "Start", 2019 },
                new object[] { "End", 2021 },
                new object[] { 2020, 1.5 },
            }, "yearlyStat", "A1:B6");
            Assert.Equal(1.5, Eval("=YearlyStat(2020,7,0)"));
            Assert.Equal("Bonus", Eval("=YearlyStat(2020,7,1)"));
            // 2022 lies past the End year 2021 in the table.
            Assert.Equal("n/a", Eval("=YearlyStat(2022,7,0)"));
            Assert.Equal("n/a", Eval("=YearlyStat(2020,8,0)"));   // no such statistic
        }

        [Fact]
        public void MarketQuote_EndOfMonth()
        {
            DataBook("Belvevel Stocks.xlsm", "Quotes", new[]
            {
                new object[] { 202002, 100.0, 7.0 },
                new object[] { 202003, 90.0, 8.0 },
            }, "Quotes", "A1:C2");
            // Rows are keyed by year·100 + month. Index 2 reads the third cell of the row (8.0),
            // and with no index the second cell is read (100.0, below).
            Assert.Equal(8.0, Eval("=MarketQuote(DATE(2020,3,31),2)"));
        }

        [Fact]
        public void OrdinaryInput_GivesTheDocumentedResult()
        {
            // RRQ code 4 reads the fifth cell of the 2021 row.
            Book(System.IO.Path.Combine(dir, "Belvevel Stat.xlsm"), "QPPStat", new[] { new object[] { 2021, 61600, 14445, 3500, 0.059 } }, "QPPStat", "A1:E1");
            // Each row holds the year and then 13 values, where month m holds 900+m for 2020 and
            // 1000+m for 2021, so month 13 holds 913 and 1013.
            object[][] indices = { Enumerable.Range(0, 14).Select(m => (object)(m == 0 ? 2020 : 900 + m)).ToArray(), Enumerable.Range(0, 14).Select(m => (object)(m == 0 ? 2021 : 1000 + m)).ToArray() };
            Book(System.IO.Path.Combine(dir, "Belvevel Stat.xlsm"), "CPIStat", indices, "CPIStat", "A1:N2");
            DataBook("Belvevel Stat.xlsm", "AWEStat", indices, "AWEStat", "A1:N2");
            DataBook("Belvevel Stocks.xlsm", "Quotes", new[] { new object[] { 202002, 100.0, 7.0 } }, "Quotes", "A1:C1");
            Assert.Equal(0.059, Eval("=RRQ(2021,4)"));
            Assert.Equal(100.0, Eval("=MarketQuote(DATE(2020,2,29))"));
            Assert.Equal("_20-29", Eval("=Grid(23,0,10)"));
            // 42.7 adds 0.7 of a year's pay, grown 1.03^2 over the two years from 40 and
            // discounted to the middle of that fraction, at 2 + 0.35 years.
            Assert.Equal((double)Eval("=PVSal(50000,40,42,0.03,0.05)+0.7*50000*1.03^2/1.05^2.35"), (double)Eval("=PVSal(50000,40,42.7,0.03,0.05)"), 6);
            Assert.Equal(Eval("=SumContrib(30,33,0.05,50000,0.03,0.04,0.08,40000,{0})"), Eval("=SumContrib(30,33,0.05,50000,0.03,0.04,0.08,40000)"));
            Assert.Equal(1013.0, Eval("=AWE(2021)"));                                 // month 13: the year's average
            // Months 1 to 12 of 2021 sum to 12078, so their average is 1006.5.
            Assert.Equal(1006.5, Eval("=AWE(2021,13,3)"));                            // code 3, month 13: the average of the year's 12 months
            Assert.Equal(1006.5, Eval("=CPI(2021,13,3)"));
            // The 2020 months sum to 10878, and the ratio of the two averages equals the ratio of
            // the sums.
            Assert.Equal(12078 / 10878.0, (double)Eval("=AWE(2021,13,4)"), 12);       // code 4: their ratio to the year before's
            Assert.Equal(12078 / 10878.0, (double)Eval("=CPI(2021,13,4)"), 12);
            Assert.Equal("5 août 2020", Eval("=FmtDate(DATE(2020,8,5))"));
            Assert.Equal("Ode", Eval("=CleanString(\"Ôde\")"));
            foreach (var (cell, value) in new[] { ("B1", 10), ("B2", 40), ("B3", 30), ("B4", 20), ("B5", 50), ("B6", 45) })
                host.Type("Sheet1!" + cell + "=" + value);
            Assert.Equal(115 / 3.0, (double)Eval("=AverageEarnings(3,B1:B6,,,,TRUE)"), 9);   // arguments left empty: their defaults
        }

        [Fact]
        public void MissingArguments_TakeTheirDefaults()
        {
            StatBook();
            Assert.Equal(58700.0, Eval("=CPP(2020)"));                       // object missing: ExcelMissing, code 1
            Assert.Equal(58700.0, Eval("=CPP(2020,Z9)"));                    // object on an empty cell: ExcelEmpty, code 1
            // A date in February gives the first day of the following month.
            Assert.Equal(new DateTime(2020, 3, 1).ToOADate(), Eval("=FirstDayOfMonth(DATE(2020,2,10))"));
            // February 29 2020 is a Saturday but is kept here, unlike the TRUE case in Dates.
            Assert.Equal(new DateTime(2020, 2, 29).ToOADate(), Eval("=LastDayOfMonth(DATE(2020,2,10))")); // bool missing: false
            Assert.Equal("John Doe", Eval("=InvName(\"Doe, John\",Z9)"));     // string empty: "", then the comma
        }
    }
}
