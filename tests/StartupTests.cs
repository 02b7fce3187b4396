/*
 * Runs the app's start-up update check in three set-ups: the server's version unchanged, the
 * server's latest version raised before Start, and the server stopped before a manual check from
 * settings. Each test reads the indented text that "show" prints for the scene tree, and the using
 * declaration disposes the session when the test ends.
 */
using Xunit;

/// <summary>Job 1: the update check at start-up.</summary>
public class StartupTests
{
    [Fact]
    public void UpToDateGoesOnToLogin()
    {
        using var app = new AppSession();
        app.Start();
        string screen = app.Do("show Canvas");
        // The two leading spaces select a node one level under Canvas in the indented dump, so the
        // login screen must be a direct child there and not merely appear deeper down.
        Assert.Contains("  LoginUIState", screen);
        Assert.DoesNotContain("CheckUpdateUIState", screen);
        foreach (string hidden in new[] { "downloadPanel", "waitforNetPanel", "waitNatText", "errorTipsPanel", "confirmPanel", "confirmBtn" })
        {
            Assert.DoesNotContain(hidden, screen);
        }
    }

    [Fact]
    public void NewerVersionForcesTheUpdateScreen()
    {
        using var app = new AppSession();
        // This is set before Start so the very first check sees a version above the app's own and
        // leaves no way back or on to login.
        app.Server.LatestVersion.versionNum = "2.0.0";
        app.Start();
        string screen = app.Do("show Canvas/CheckUpdateUIState");
        Assert.Contains("版本号太低，请更新至最新版本使用。", screen);
        Assert.Contains("updateBtn [button]", screen);
        Assert.DoesNotContain("backBtn", screen);
        Assert.DoesNotContain("LoginUIState", app.Do("show Canvas"));
    }

    [Fact]
    public void AFailedManualCheckShowsTheErrorAndBack()
    {
        using var app = new AppSession();
        app.Start();
        app.Login();
        app.Do("click Canvas/HomePageState/perCenterBtn", "click Canvas/PersonalCenterState/AppSettingBtn");
        // The server is stopped only after login, so the manual check from settings is the request
        // that fails.
        app.Server.Stop();
        string screen = app.Do("send Canvas/APPSettingUIState Onclick_UpdateBtn", "show Canvas");
        Assert.Contains("errorText \"请求失败：", screen);
        Assert.Contains("  CheckUpdateUIState\n    backBtn [button]", screen);
        Assert.Contains("    btnPanel", screen);
        Assert.DoesNotContain("waitNatText", screen);
    }
}
