/*
 * CItemNameTable and CPoseRateTable parse table text given as a string. The tests check the header
 * lines, quoting, full-width commas, escaped newlines, duplicate keys and locale-independent
 * decimals.
 */
using System.Globalization;
using Xunit;

public class TableLoaderTests
{
    [Fact]
    public void LoaderReadsDimensionSkipsHeadersAndUnescapesCells()
    {
        var table = new CItemNameTable();
        // Dimension 2,3,7 fills dimension, rows and num. The quotes around 101 are stripped, and
        // with true the full-width comma becomes ASCII. The escaped \n becomes a newline, and the
        // second 101 is dropped, leaving 2 entries.
        string text = "Table:item_name\r\nRawData:x\r\nDimension:2,3,7\r\n"
            + "\"101\",Sword，Blade,first line\\nsecond\r\n"
            + "102,Spear,tip\r\n"
            + "101,Duplicate,kept first\r\n";

        Assert.True(table.ParseText(text, true));

        Assert.Equal(2, table.m_iDimension);
        Assert.Equal(3, table.m_iRows);
        Assert.Equal(7, table.m_iNum);
        Assert.Equal(2, table.m_mapEntry.Count);
        Assert.Equal("Sword,Blade", table.m_mapEntry[101].m_sName);
        Assert.Equal("first line\nsecond", table.m_mapEntry[101].m_sTip);
        Assert.Equal("Spear", table.m_mapEntry[102].m_sName);
    }

    [Fact]
    public void FullWidthCommaStaysWithoutReplace()
    {
        var table = new CItemNameTable();
        // Without the second argument the full-width comma is kept, and text with no header lines
        // still parses.
        table.ParseText("5,A，B,t\n");
        Assert.Equal("A，B", table.m_mapEntry[5].m_sName);
    }

    // The data files write decimals with a point, whatever the device's locale.
    [Fact]
    public void DecimalsReadTheSameUnderACommaLocale()
    {
        CultureInfo culture = CultureInfo.CurrentCulture;
        // de-DE writes decimals with a comma, yet 0.3 must still parse as 0.3.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            var table = new CPoseRateTable();
            table.ParseText("1,pc_atk01,10000,10000,0.3\n");
            Assert.Equal(0.3f, table.m_mapEntry["pc_atk01"].m_fHitBackDistance);
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }
}
