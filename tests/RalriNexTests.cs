using System;
using System.Collections.Generic;
using Telbetec.RalriNex;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The rules of CHeaderDataList, over the shipped PLU and sale definitions (Evsafen.bdc beside
    /// the test assembly).
    /// </summary>
    public class RalriNexTests
    {
        readonly List<string> errors = new List<string>();
        readonly CIOConvNumTxt numbers = new CIOConvNumTxt();

        CHeaderDataList OpenList(string table, bool sale = false)
        {
            var info = new CTableInfo("E50\\");
            Assert.Equal(eGRetVal.AllOk, sale ? info.LoadSaleMode(table, null) : info.LoadTable(table, null));
            var list = new CHeaderDataList(numbers, (e, text) => { errors.Add(e + ": " + text); return e; });
            Assert.Equal(eGRetVal.AllOk, list.OpenTable(info, null));
            return list;
        }

        [Fact]
        public void HeaderAndRecord_RoundTripBetweenUserAndRegister()
        {
            CHeaderDataList list = OpenList("PLU");
            numbers.SetUserInterfaceDecimalSeparator(',');
            Assert.Equal(eGRetVal.AllOk, list.SetUserHeader("PRICE\tNAME", null));
            Assert.Equal("price\tname", list.GetEcrHeader());

            Assert.Equal(eGRetVal.AllOk, list.SetDataFromUser("1,50\tChlieb"));
            Assert.Equal("1.5\tChlieb", list.GetDataForEcr());

            Assert.Equal(eGRetVal.AllOk, list.SetDataFromEcr("2.25\tMlieko"));
            Assert.Equal("2,25\tMlieko", list.GetDataForUser("1"));

            Assert.Equal(eGRetVal.AllOk, list.SetNewHeader(new[] { "name", "vat" }, false, null));
            Assert.Equal("NAME\tVAT", list.GetHeaderForUser());
        }

        [Fact]
        public void UnknownHeaderItems_AreKeptAndReported()
        {
            CHeaderDataList list = OpenList("PLU");
            Assert.Equal(eGRetVal.UnknownSomeHeaderItems, list.SetUserHeader("NAME\tCOLOR", null));
            Assert.Equal("name\tCOLOR", list.GetEcrHeader());
            Assert.Contains("UnknownSomeHeaderItems: COLOR", errors);
            Assert.Equal(eGRetVal.UnknownAllHeaderItems, list.SetUserHeader("COLOR", null));
            Assert.Equal(eGRetVal.AllOk, list.SetNewHeader(new[] { "name", "color" }, true, null));
        }

        [Fact]
        public void InvalidValue_IsRefusedWithTheItemInTheErrorHistory()
        {
            CHeaderDataList list = OpenList("PLU");
            list.SetUserHeader("NAME\tVAT", null);
            Assert.Equal(eGRetVal.DataValueOutOfRange, list.SetDataFromUser("Chlieb\t9"));
            Assert.Contains("DataValueOutOfRange: VAT = 9", errors);
            Assert.Equal(eGRetVal.InvalidInputTooMuchData, list.SetDataFromUser("Chlieb\t1\t2"));
            Assert.Equal(eGRetVal.AllOk, list.SetDataFromUser("Chlieb\t"));
            Assert.Equal("Chlieb\t", list.GetDataForEcr());
        }

        [Fact]
        public void StringSeparator_KeepsItemSeparatorsInsideStrings()
        {
            CHeaderDataList list = OpenList("PLU");
            list.SetUserItemSeparator(';');
            Assert.Equal(eGRetVal.InvalidInputDuplicateData, list.SetStringSeparator(';'));
            list.SetStringSeparator('"');
            Assert.Equal(eGRetVal.AllOk, list.SplitUserInput("\"a;b\";1", out string[] items, false));
            Assert.Equal(new[] { "a;b", "1" }, items);
            Assert.Equal(eGRetVal.InvalidInputDataMismatch, list.SplitUserInput("\"a;b", out items, false));

            list.SetUserHeader("NAME;PRICE", null);
            list.SetDataFromEcr("a;b\t3");
            Assert.Equal("\"a;b\";3", list.GetDataForUser(null));
        }

        [Fact]
        public void CommandParameters_CountUpToTheLastGivenValue()
        {
            CHeaderDataList list = OpenList("SaleItem", true);
            var info = new CTableInfo("E50\\");
            info.LoadSaleMode("SaleItem", null);
            Assert.Equal(eGRetVal.AllOk, CHeaderDataList.GetHeaderFromTableInfo(null, info, out string header));
            Assert.Equal("name\tqty\tprice\tvat", header);
            list.SetNewHeader(header.Split('\t'), false, null);

            Assert.Equal(eGRetVal.AllOk, list.SetDataFromUser("Chlieb\t2\t1.20\t", 3, 4, out int given));
            Assert.Equal(3, given);
            Assert.Equal("Chlieb\t2\t1.2", list.GetDataForEcr(given));
            Assert.Equal(eGRetVal.AllOk, list.SetDataFromUser("Chlieb\t2", 3, 4, out given));
            Assert.Equal(2, given);
            Assert.Equal(eGRetVal.InvalidInputTooMuchData, list.SetDataFromUser("a\t1\t1\t1\t1", 3, 4, out given));

            Assert.Equal(eGRetVal.InvalidInputDataMismatch, list.TestError(new[] { "$qty>1" }, null));
            Assert.Equal(eGRetVal.AllOk, list.TestError(new[] { "$qty>5" }, null));
        }

    }
}
