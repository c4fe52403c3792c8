/*
 * Checks how CHeaderDataList, built from a table definition loaded by CTableInfo, turns headers
 * and records into other forms. Names are upper-case on the user side and lower-case on the
 * register side; numbers use the user's decimal separator on one side and a dot on the other. It
 * also checks the single header-item classes, the number and text converters, the console log, and
 * the library's return codes. Each list reports errors through a callback into the shared errors
 * list. The list shares the numbers converter with the tests, so separator changes made here reach
 * the list.
 */
using System;
using System.Collections.Generic;
using System.IO;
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
        /// <summary>
        /// Filled by the callback given in OpenList, as "code: text"; it is empty at the start of
        /// every test.
        /// </summary>
        readonly List<string> errors = new List<string>();
        /// <summary>
        /// The same instance goes into every list, so SetUserInterfaceDecimalSeparator on it
        /// changes how an open list parses and prints numbers.
        /// </summary>
        readonly CIOConvNumTxt numbers = new CIOConvNumTxt();

        CHeaderDataList OpenList(string table, bool sale = false)
        {
            var info = new CTableInfo("E50\\");
            // Sale mode and plain tables load through different methods; either must return AllOk
            // before the list is opened.
            Assert.Equal(eGRetVal.AllOk, sale ? info.LoadSaleMode(table, null) : info.LoadTable(table, null));
            // Returns the code unchanged after logging it, so the list's own return value is not
            // altered.
            var list = new CHeaderDataList(numbers, (e, text) => { errors.Add(e + ": " + text); return e; });
            Assert.Equal(eGRetVal.AllOk, list.OpenTable(info, null));
            return list;
        }

        [Fact]
        public void HeaderAndRecord_RoundTripBetweenUserAndRegister()
        {
            CHeaderDataList list = OpenList("PLU");
            // Takes effect on the already open list through the shared converter.
            numbers.SetUserInterfaceDecimalSeparator(',');
            Assert.Equal(eGRetVal.AllOk, list.SetUserHeader("PRICE\tNAME", null));
            Assert.Equal("price\tname", list.GetEcrHeader());

            Assert.Equal(eGRetVal.AllOk, list.SetDataFromUser("1,50\tChlieb"));
            // "1,50" read with a comma separator comes out as "1.5": the dot is used and the
            // trailing zero is dropped.
            Assert.Equal("1.5\tChlieb", list.GetDataForEcr());

            Assert.Equal(eGRetVal.AllOk, list.SetDataFromEcr("2.25\tMlieko"));
            // Reverse direction: "2.25" from the register is shown as "2,25".
            Assert.Equal("2,25\tMlieko", list.GetDataForUser("1"));

            Assert.Equal(eGRetVal.AllOk, list.SetNewHeader(new[] { "name", "vat" }, false, null));
            Assert.Equal("NAME\tVAT", list.GetHeaderForUser());
        }

        [Fact]
        public void UnknownHeaderItems_AreKeptAndReported()
        {
            CHeaderDataList list = OpenList("PLU");
            // One known and one unknown name give UnknownSomeHeaderItems. COLOR is kept unchanged,
            // not lower-cased, and reported through the callback.
            Assert.Equal(eGRetVal.UnknownSomeHeaderItems, list.SetUserHeader("NAME\tCOLOR", null));
            Assert.Equal("name\tCOLOR", list.GetEcrHeader());
            Assert.Contains("UnknownSomeHeaderItems: COLOR", errors);
            Assert.Equal(eGRetVal.UnknownAllHeaderItems, list.SetUserHeader("COLOR", null));
            // With the flag true, the unknown "color" is accepted and the call returns AllOk.
            Assert.Equal(eGRetVal.AllOk, list.SetNewHeader(new[] { "name", "color" }, true, null));
        }

        [Fact]
        public void InvalidValue_IsRefusedWithTheItemInTheErrorHistory()
        {
            CHeaderDataList list = OpenList("PLU");
            list.SetUserHeader("NAME\tVAT", null);
            Assert.Equal(eGRetVal.DataValueOutOfRange, list.SetDataFromUser("Chlieb\t9"));
            // The error text has the form "ITEM = value".
            Assert.Contains("DataValueOutOfRange: VAT = 9", errors);
            // Three values against a two-item header is too much data.
            Assert.Equal(eGRetVal.InvalidInputTooMuchData, list.SetDataFromUser("Chlieb\t1\t2"));
            // An empty last value is accepted and passed on as an empty field.
            Assert.Equal(eGRetVal.AllOk, list.SetDataFromUser("Chlieb\t"));
            Assert.Equal("Chlieb\t", list.GetDataForEcr());
        }

        [Fact]
        public void StringSeparator_KeepsItemSeparatorsInsideStrings()
        {
            CHeaderDataList list = OpenList("PLU");
            list.SetUserItemSeparator(';');
            // A string separator equal to the item separator is refused.
            Assert.Equal(eGRetVal.InvalidInputDuplicateData, list.SetStringSeparator(';'));
            list.SetStringSeparator('"');
            // The quotes are stripped and the ';' inside them does not split the item.
            Assert.Equal(eGRetVal.AllOk, list.SplitUserInput("\"a;b\";1", out string[] items, false));
            Assert.Equal(new[] { "a;b", "1" }, items);
            // An unclosed quote is a mismatch.
            Assert.Equal(eGRetVal.InvalidInputDataMismatch, list.SplitUserInput("\"a;b", out items, false));

            list.SetUserHeader("NAME;PRICE", null);
            list.SetDataFromEcr("a;b\t3");
            // A register value that contains the user separator is quoted on output, so splitting
            // it again gives the same items.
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

            // The fourth field is empty, so given counts up to the last non-empty value, 3.
            // GetDataForEcr(given) writes only those three, with 1.20 printed as 1.2.
            Assert.Equal(eGRetVal.AllOk, list.SetDataFromUser("Chlieb\t2\t1.20\t", 3, 4, out int given));
            Assert.Equal(3, given);
            Assert.Equal("Chlieb\t2\t1.2", list.GetDataForEcr(given));
            Assert.Equal(eGRetVal.AllOk, list.SetDataFromUser("Chlieb\t2", 3, 4, out given));
            Assert.Equal(2, given);
            // Five values are more than the four-item header holds.
            Assert.Equal(eGRetVal.InvalidInputTooMuchData, list.SetDataFromUser("a\t1\t1\t1\t1", 3, 4, out given));

            // With qty at 2 from the earlier input, "$qty>1" holds and gives
            // InvalidInputDataMismatch, while "$qty>5" does not hold.
            Assert.Equal(eGRetVal.InvalidInputDataMismatch, list.TestError(new[] { "$qty>1" }, null));
            Assert.Equal(eGRetVal.AllOk, list.TestError(new[] { "$qty>5" }, null));
        }

        [Fact]
        public void HeaderItems_FollowTheirConfiguration()
        {
            var index = new CIndexDataHeadItem(null, numbers, "Min=1,Max=20");
            Assert.Equal(eGRetVal.AllOk, index.SetDataFromUser("3"));
            // Narrowing Max to 5 makes 7 out of range, though 3 was accepted under Max=20.
            Assert.Equal(eGRetVal.AllOk, index.ChangeConfigValues("Max=5", null));
            Assert.Equal(eGRetVal.DataValueOutOfRange, index.SetDataFromUser("7"));

            var date = new CDateDataHeadItem(null, "Len=6,Sep=.");
            date.SetDataFromEcr("15.03.24");
            // With Len=6 the register form has a two-digit year; the user form is ddmmyyyy, so
            // "15.03.24" becomes "15032024".
            Assert.Equal("15032024", date.GetDataForUser());
            Assert.Equal("15.03.24", date.GetDataForEcr());

            var time = new CTimeDataHeadItem(null, "Len=4");
            // 2561 is not a valid hh:mm, and nothing is stored, so the register value stays null.
            Assert.Equal(eGRetVal.InvalidInputDataValue, time.SetDataFromUser("2561"));
            Assert.Null(time.GetDataForEcr());

            var stock = new CStockOperation(numbers, null, "AllowNeg=0");
            Assert.Equal(eGRetVal.AllOk, stock.SetDataFromUser("5+"));
            // With AllowNeg=0, "5+" is accepted but "-5" is not.
            Assert.Equal(eGRetVal.DataValueOutOfRange, stock.SetDataFromUser("-5"));
        }

        [Fact]
        public void Converters_GiveTheDocumentedResults()
        {
            Assert.Equal(eGRetVal.IntValueOutOfRange, numbers.StrToID("25", out int id, 1, 20, 0, true));
            // 25 is above Max 20: the call reports IntValueOutOfRange and still gives the clamped
            // 20.
            Assert.Equal(20, id);
            Assert.Equal(eGRetVal.InvalidInputDataType, numbers.UserStrToNum("abc", out decimal number, 0, 10, 5));
            // Text that is not a number gives the default passed as the last argument, 5.
            Assert.Equal(5, number);
            Assert.False(CTextConvert.Substitue("Mlieko", new[] { "a=b" }, true, 3, out string text));
            // With a length limit of 3 the call returns false and gives the first three
            // characters.
            Assert.Equal("Mli", text);

            var log = new CConsoleLog(true);
            log.SetDataConvertor(new CTextBinConvertE50("Windows-1250"));
            TextWriter console = Console.Out;
            var captured = new StringWriter();
            // Console output is redirected to capture the log; finally restores it even if a call
            // throws.
            Console.SetOut(captured);
            try
            {
                log.ReadedLinkPacket(new byte[] { 13, 10 }, 2);
                log.SentLinkPacket(new byte[] { 13, 10 }, 0, 2);
            }
            finally
            {
                Console.SetOut(console);
            }
            // Only the end of the output is checked: the sent packet's line ends with "-->
            // (sent)".
            Assert.EndsWith("--> (sent)" + Environment.NewLine, captured.ToString());
        }

        [Fact]
        public void Library_AnswersWithCodesInsteadOfExceptions()
        {
            // A definition that cannot be opened gives ErrorOpeningFile rather than an exception.
            Assert.Equal(eGRetVal.ErrorOpeningFile, new CCashRegCapabilities().OpenCashRegisterDefinition("E50TE_1", null));
            var lib = new CCommLib();
            lib.Initialize("SK");
            // Initialize("SK") is called first; the register is then chosen by its numeric UID.
            Assert.Equal(eGRetVal.AllOk, lib.SetActiveCashRegister((eCashRegisterUID)330));
            Assert.False(lib.SupportReport("X", null, null, null));
        }

    }
}
