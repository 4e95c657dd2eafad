using Xunit;

public class CatalogTests
{
    [Fact]
    public void HomeListsTheVisibleSystems()
    {
        Host.Start();
        Assert.Equal("Digestive", Host.Text("Canvas/Content/Home/Scroll/Panel/digestive/Title"));
        Assert.Equal("Next", Host.Text("Canvas/Content/Home/Scroll/Panel/respiratory/Button/Text"));
    }
}
