/*
 * Drives the app's AR screens through text commands and checks the scene text each command prints.
 * ArBook.Open starts a session, logs in, buys and enters book 10001, and optionally points the
 * camera at one target. Each test then passes commands to ArBook.Steps and asserts on the print of
 * each step. Steps ends the session with Quit, so it is the last command call on a session. Server
 * records are read after it under app.Server.Sync. The test's using disposes the session that Open
 * hands over.
 */
using System.Collections.Generic;
using System.Linq;
using Backend;
using Xunit;
using static ArBook;

/// <summary>Book 10001 opened on a fresh phone: logged in, bought, downloaded and entered (the scan screen).</summary>
static class ArBook
{
    /// <summary>
    /// Show commands the tests reuse through using static: the model root, the AR page, the audio
    /// manager, the whole canvas, and the camera, whose print carries the tracking and torch state.
    /// </summary>
    public const string Model = "show ARManager/ModelRoot", Page = "show Canvas/ARPage", Voice = "show VoiceManager", Screen = "show Canvas", Camera = "show \"Main Camera\"";

    /// <summary>Opens the book and, given a target, finds it and waits for its model (it appears after 0.4 s).</summary>
    public static AppSession Open(string target = null)
    {
        // The session is created outside the try so the catch can dispose it when any start, login
        // or purchase command throws; on success the caller owns it and must dispose it.
        var app = new AppSession();
        try
        {
            app.Start();
            app.Login();
            // Clicks the recommended item at index 4, then the detail screen's buy, buy-confirm,
            // download-confirm and enter handlers in that order, each step acting on the screen
            // the one before left.
            app.Do("send \"Canvas/HomePageState/newestBookRecommendedRoot/BookItem(Clone)[4]\" OnClickOneBook",
                "send Canvas/BookDetailUIState OnBuyButtonClick", "send Canvas/BookDetailUIState Onclick_BookBuyBtn",
                "send Canvas/BookDetailUIState Onclick_ConfirmBtn", "send Canvas/BookDetailUIState Onclick_EnterBtn");
            if (target != null)
            {
                // Waiting 1 s after pointing the camera outlasts the 0.4 s before the model
                // appears, so every test opened with a target starts with the model already
                // spawned.
                app.Do("see " + target, "wait 1");
            }
            return app;
        }
        catch
        {
            // Disposing before the rethrow ends the half-started session, while the original
            // exception still reaches the test.
            app.Dispose();
            throw;
        }
    }

    /// <summary>Runs the commands to the end of the app and returns what each step printed ("|" ends a step).</summary>
    public static string[] Steps(this AppSession app, params string[] commands)
    {
        // Each "|" becomes a show of a name no object has, whose console reply marks the step
        // boundary. Quit's output is appended so nothing printed at shutdown is lost. Example:
        // ("a", "|", "b") runs a, show __step__, b, then Quit.
        string text = app.Do(commands.Select(c => c == "|" ? "show __step__" : c).ToArray()) + app.Quit();
        // Split leaves the text after the last marker as the final element, so n markers give n+1
        // steps, and the last step also holds what Quit printed.
        return text.Split("console: no object __step__\n");
    }
}

/// <summary>Job 9: scanning, finding targets, the catalogue and losing a target.</summary>
public class ARScanTests
{
    [Fact]
    public void OpeningTheBookLoadsItsDataSetAndStartsScanning()
    {
        using var app = ArBook.Open();
        // One step only, so index 0 holds all three prints.
        string s = app.Steps("show ARManager/ImageTargets", Camera, Screen)[0];
        // Each of the eight data-set targets must be listed as an ImageTarget named after itself,
        // two spaces in under ImageTargets.
        foreach (string t in new[] { "Motor", "Circuit", "Relay", "Rheostat", "Transformer", "Magnet", "Multimeter", "Ammeter" })
        {
            Assert.Contains("  " + t + " ImageTarget(" + t + ")", s);
        }
        // Straight after entering the book, the camera is expected on and tracking with no torch,
        // and the scan screen is expected open.
        Assert.Contains("Main Camera Vuforia(on, tracking)", s);
        Assert.Contains("  ScanUIState", s);
        Assert.Contains("bookTitle \"初中物理·电与磁AR实验\"", s);
    }

    [Fact]
    public void FlashTurnsTheTorchOnAndOff()
    {
        using var app = ArBook.Open();
        // Three steps: torch on, torch off, then seeing Motor and clicking flash again. The last
        // step's output is not checked; it only feeds the statistics read below.
        string[] s = app.Steps("click Canvas/ScanUIState/flashBtn", Camera, "show Canvas/ScanUIState", "|",
            "click Canvas/ScanUIState/flashBtn", Camera, "show Canvas/ScanUIState", "|", "see Motor", "wait 1", "click Canvas/ScanUIState/flashBtn");
        // With the torch on, the camera status gains torch and the button shows the turn-off
        // sprite; both swap back in the second step.
        Assert.Contains("Vuforia(on, torch, tracking)", s[0]);
        Assert.Contains("torchImage sprite=TurnOffImage", s[0]);
        Assert.DoesNotContain("EXCEPTION", s[0]);
        Assert.Contains("Vuforia(on, tracking)", s[1]);
        Assert.Contains("torchImage sprite=TurnOnImage", s[1]);
        // Statistics are read after Quit under Server.Sync. Exactly one modelUse record, naming
        // the spawned Motor clone, must exist.
        lock (app.Server.Sync)
        {
            Assert.Equal(new[] { "10001Motor(Clone)" }, app.Server.Statistics.Where(r => r.Endpoint == "modelUse").Select(r => r.Fields["modelId"]));
        }
    }

    [Fact]
    public void AFoundTargetSpawnsItsModelAndSetsUpThePage()
    {
        using var app = ArBook.Open("Motor");
        string s = app.Steps(Model, Screen, Voice)[0];
        // For Motor only the intro is expected: the Appear animation, its name label, the play and
        // background buttons, and the intro audio. The feature buttons listed below must be
        // absent.
        Assert.Contains("  Motor(Clone) [anim Appear", s);
        Assert.Contains("      Text \"直流电动机\"", s);
        Assert.DoesNotContain("ScanPage", s);
        Assert.Contains("playBtn [button] sprite=playImage", s);
        Assert.Contains("backgroundBtn [button] sprite=openBackgroundImage", s);
        Assert.Contains("bookImageSerialNumberText \"初中物理·电与磁AR实验\"", s);
        foreach (string hidden in new[] { "openBtn", "infoBtn", "assembleBtn", "anyCuttingBtn", "dropShadowBtn" })
        {
            Assert.DoesNotContain(hidden, s);
        }
        Assert.Contains("[audio motor_intro playing]", s);
    }

    [Fact]
    public void ReturnToScanDropsTheModelAndANewTargetReconfiguresThePage()
    {
        using var app = ArBook.Open("Circuit");
        // First step: return to scan and show the scene. Second step: see Motor and check that the
        // page was rebuilt for it, without Circuit's info and principle buttons.
        string[] s = app.Steps("click Canvas/ARPage/returnBtn", Model, Camera, Screen, "|", "see Motor", "wait 1", Model, Page);
        Assert.DoesNotContain("Circuit(Clone)", s[0]);
        Assert.Contains("Vuforia(on, tracking)", s[0]);
        // The newline pins ScanPage as the first child printed under ScanUIState.
        Assert.Contains("  ScanUIState\n    ScanPage", s[0]);
        Assert.DoesNotContain("ARPage", s[0]);
        Assert.Contains("  Motor(Clone) [anim Appear", s[1]);
        Assert.Contains("backgroundBtn [button] sprite=openBackgroundImage", s[1]);
        Assert.DoesNotContain("infoBtn", s[1]);
        Assert.DoesNotContain("PrincipleBtn", s[1]);
    }

    [Fact]
    public void TheCatalogueListsTheServersChaptersAndASectionOpensItsTarget()
    {
        using var app = ArBook.Open();
        // The chapters for book 10001 are replaced under Server.Sync before any catalogue request,
        // so the app lists just this one chapter with two sections.
        lock (app.Server.Sync)
        {
            app.Server.Chapters["10001"] = new List<Chapter>
            {
                new Chapter
                {
                    chapterName = "第九章 测试",
                    sectionList = { new Section { sectionName = "9.1 电动机", modelId = "Motor" }, new Section { sectionName = "9.2 继电器", modelId = "Relay" } },
                },
            };
        }
        // Four steps: open the catalogue, expand the chapter, pick the section button at index 2,
        // then return to scan. Index 2 selects the second section, Relay, as the check on s[2]
        // expects.
        string[] s = app.Steps("click Canvas/ScanUIState/SelectBtn", "wait 0.2", "show Canvas/SelectImageUIState", "|",
            "click \"Canvas/SelectImageUIState/Content/Chapter(Clone)\"", "show Canvas/SelectImageUIState", "|",
            "click \"Canvas/SelectImageUIState/Content/SectionHolder(Clone)/CatalogueBtn(Clone)[2]\"", "wait 1", Model, Screen, "|",
            "click Canvas/ARPage/returnBtn", Screen);
        // The chapter starts collapsed ([off]) with no section texts; clicking it flips it to [on]
        // and both sections appear.
        Assert.Contains("Chapter(Clone) [off]\n      pubText \"第九章 测试\"", s[0]);
        Assert.DoesNotContain("Text \"9.1 电动机\"", s[0]);
        Assert.Contains("Chapter(Clone) [on]\n      pubText \"第九章 测试\"", s[1]);
        Assert.Contains("Text \"9.1 电动机\"", s[1]);
        Assert.Contains("Text \"9.2 继电器\"", s[1]);
        Assert.Contains("  Relay(Clone) [anim Appear", s[2]);
        // Relay's page offers openBtn. Choosing a section closes both the catalogue and the scan
        // screen.
        Assert.Contains("openBtn [button]", s[2]);
        Assert.DoesNotContain("SelectImageUIState", s[2]);
        Assert.DoesNotContain("ScanUIState", s[2]);
        // Returning from a catalogue pick lands on the scan page, just as returnBtn does after a
        // camera find.
        Assert.Contains("  ScanUIState\n    ScanPage", s[3]);
        Assert.DoesNotContain("ARPage", s[3]);
    }

    [Fact]
    public void ALostTargetHidesTheRenderersAndCanvasesUnderIt()
    {
        using var app = ArBook.Open();
        // A MeshRenderer and a Canvas are added under the Relay target before it is seen, and the
        // first print shows neither hidden. After seeing Relay with no wait, both are printed as
        // hidden.
        string[] s = app.Steps("add MeshRenderer ARManager/ImageTargets/Relay", "add Canvas ARManager/ImageTargets/Relay",
            "show ARManager/ImageTargets/Relay", "|", "see Relay", "show ARManager/ImageTargets/Relay");
        Assert.DoesNotContain("[hidden]", s[0]);
        Assert.Contains("MeshRenderer [hidden]", s[1]);
        Assert.Contains("Canvas [hidden]", s[1]);
    }
}

/// <summary>Job 9: every feature of the AR page, each on the sample target that has it.</summary>
public class ARPageFeatureTests
{
    [Fact]
    public void PlayStartsThePrincipleAnimationAndPausesIt()
    {
        using var app = ArBook.Open("Motor");
        // Play, then play again. The second step must show the same animation paused at some time,
        // with the principle audio paused too.
        string[] s = app.Steps("click Canvas/ARPage/playBtn", Model, Page, Voice, "|", "click Canvas/ARPage/playBtn", Model, Page, Voice);
        Assert.Contains("Motor(Clone) [anim play 0", s[0]);
        Assert.Contains("playBtn [button] sprite=pauseImage", s[0]);
        Assert.Contains("functionNameDefinitionText \"动画原理\"", s[0]);
        Assert.Contains("[audio motor_principle playing]", s[0]);
        // The regex accepts any reached time, because the time depends on how long the commands
        // took.
        Assert.Matches(@"Motor\(Clone\) \[anim play [\d.]+s paused\]", s[1]);
        Assert.Contains("playBtn [button] sprite=playImage", s[1]);
        Assert.Contains("[audio motor_principle paused]", s[1]);
    }

    [Fact]
    public void SeveralPrincipleAnimationsAreChosenByTheirButtons()
    {
        using var app = ArBook.Open("Circuit");
        // First step: play reveals three principle buttons. Second: PrincipleBtn3 plays its own
        // animation, caption and audio. Third: play again hides the buttons and returns the model
        // to Appear.
        string[] s = app.Steps("click Canvas/ARPage/playBtn", Page, "|",
            "click Canvas/ARPage/multiplePrincipleAnimationParent/PrincipleBtn3", Model, Page, Voice, "|",
            "click Canvas/ARPage/playBtn", Model, Page);
        Assert.Contains("PrincipleBtn1 [button] sprite=btn_series", s[0]);
        Assert.Contains("PrincipleBtn2 [button] sprite=btn_parallel", s[0]);
        Assert.Contains("PrincipleBtn3 [button] sprite=btn_short", s[0]);
        Assert.Contains("Circuit(Clone) [anim PrincipleBtn3", s[1]);
        Assert.Contains("functionNameDefinitionText \"短路\"", s[1]);
        Assert.Contains("[audio circuit_short playing]", s[1]);
        Assert.DoesNotContain("PrincipleBtn1", s[2]);
        Assert.Contains("Circuit(Clone) [anim Appear", s[2]);
    }

    [Fact]
    public void OpenExplodesTheModelAndItsHotpointsShowOneDetailAtATime()
    {
        using var app = ArBook.Open("Relay");
        // Four steps. Open explodes the model and offers infoBtn. Info, then the armature
        // hotpoint, shows ArmatureDetail. The coil hotpoint swaps it for CoilDetail. Open again
        // closes the model and hides info and the hotpoints.
        string[] s = app.Steps("click Canvas/ARPage/openBtn", Model, Page, "|",
            "click Canvas/ARPage/infoBtn", "click \"ARManager/ModelRoot/Relay(Clone)/Canvas/ArmatureHot\"", Model, Voice, "|",
            "click \"ARManager/ModelRoot/Relay(Clone)/Canvas/CoilHot\"", Model, "|", "click Canvas/ARPage/openBtn", Model, Page);
        Assert.Contains("Relay(Clone) [anim open", s[0]);
        Assert.Contains("openBtn [button] sprite=closeImage", s[0]);
        Assert.Contains("functionNameDefinitionText \"爆炸图\"", s[0]);
        Assert.Contains("infoBtn [button] sprite=infoImage", s[0]);
        Assert.DoesNotContain("CoilHot", s[0]);
        // The six-space indent and trailing newline pin the node's depth and the end of its name.
        Assert.Contains("      ArmatureDetail\n", s[1]);
        Assert.Contains("ArmatureHot sprite=openHotPointImage [button]", s[1]);
        Assert.Contains("[audio relay_armaturedetail playing]", s[1]);
        Assert.Contains("      CoilDetail\n", s[2]);
        // Only one detail stays open: picking the coil hotpoint removes the armature detail.
        Assert.DoesNotContain("ArmatureDetail", s[2]);
        Assert.Contains("Relay(Clone) [anim close", s[3]);
        Assert.DoesNotContain("CoilHot", s[3]);
        Assert.DoesNotContain("infoBtn", s[3]);
    }

    [Fact]
    public void InfoShowsTheHotpointsAndAHotpointPlaysItsAnimation()
    {
        using var app = ArBook.Open("Circuit");
        // Info switches its sprite and shows the hotpoints closed. Clicking Bulb opens only that
        // one and plays its animation and audio while Battery stays closed. Info again hides them
        // all.
        string[] s = app.Steps("click Canvas/ARPage/infoBtn", Model, Page, "|",
            "click \"ARManager/ModelRoot/Circuit(Clone)/Canvas/Bulb\"", Model, Voice, "|", "click Canvas/ARPage/infoBtn", Model, Page);
        Assert.Contains("infoBtn [button] sprite=backImage", s[0]);
        Assert.Contains("Battery sprite=closeHotPointImage [button]", s[0]);
        Assert.Contains("Circuit(Clone) [anim Bulb", s[1]);
        Assert.Contains("Bulb sprite=openHotPointImage [button]", s[1]);
        Assert.Contains("Battery sprite=closeHotPointImage [button]", s[1]);
        Assert.Contains("[audio circuit_bulb playing]", s[1]);
        Assert.DoesNotContain("Bulb", s[2]);
        Assert.Contains("infoBtn [button] sprite=infoImage", s[2]);
    }

    [Fact]
    public void BackgroundHidesAndShowsTheBackgroundCanvas()
    {
        using var app = ArBook.Open("Motor");
        // Background off removes BackgroundCanvas from the camera print; on again restores it two
        // spaces in, and the sprite follows each state.
        string[] s = app.Steps("click Canvas/ARPage/backgroundBtn", Camera, Page, "|", "click Canvas/ARPage/backgroundBtn", Camera, Page);
        Assert.DoesNotContain("BackgroundCanvas", s[0]);
        Assert.Contains("backgroundBtn [button] sprite=closeBackgroundImage", s[0]);
        Assert.Contains("  BackgroundCanvas", s[1]);
        Assert.Contains("backgroundBtn [button] sprite=openBackgroundImage", s[1]);
    }

    [Fact]
    public void AssemblyStepsPlayOneAtATimeInBothDirections()
    {
        using var app = ArBook.Open("Rheostat");
        // Five steps. assembleBtn opens AssembleParent. Choosing disassembly and next plays step 1
        // with next disabled, checked at 0.3 s. 1.8 s later next is enabled again. Choosing
        // installation and next plays step 1 backwards as "1-". assembleBtn again closes the panel
        // and resets the model.
        string[] s = app.Steps("click Canvas/ARPage/assembleBtn", Page, "|",
            "send Canvas/ARPage/AssembleParent DisassembleParts", "click Canvas/ARPage/AssembleParent/nextBtn", "wait 0.3", Model, Page, "|",
            "wait 1.8", Page, "|", "send Canvas/ARPage/AssembleParent InstallPart", "click Canvas/ARPage/AssembleParent/nextBtn", Model, Page, "|",
            "click Canvas/ARPage/assembleBtn", Model, Page);
        Assert.Contains("assembleBtn [button] sprite=closeAssembleImage", s[0]);
        Assert.Contains("    nextBtn [button]", s[0]);
        // The trailing space after "1" keeps this from matching the "1-" installation animation.
        Assert.Contains("Rheostat(Clone) [anim 1 ", s[1]);
        Assert.Contains("audio: play rheostat_step1", s[1]);
        Assert.Contains("nextBtn [button disabled] sprite=closeNextBtnImage", s[1]);
        Assert.Contains("functionNameDefinitionText \"拆卸步骤\"", s[1]);
        Assert.Contains("nextBtn [button] sprite=openNextBtnImage", s[2]);
        Assert.Contains("Rheostat(Clone) [anim 1- ", s[3]);
        Assert.Contains("functionNameDefinitionText \"安装步骤\"", s[3]);
        Assert.DoesNotContain("AssembleParent", s[4]);
        Assert.Contains("Rheostat(Clone) [anim Appear", s[4]);
    }

    [Fact]
    public void FreeCuttingShowsThePlaneItsSlidersAndTheViewButtons()
    {
        using var app = ArBook.Open("Transformer");
        // These constants shorten the cutting panel's show command and the path of its X rotation
        // slider.
        const string cut = "show Canvas/ARPage/AnyCuttingParent", rotateX = "Canvas/ARPage/AnyCuttingParent/RotateX";
        // Five steps: enable cutting; send the catapult handler to show the view buttons; press
        // the X slider and set it to 0.9; release it; disable cutting.
        string[] s = app.Steps("click Canvas/ARPage/anyCuttingBtn", Model, Page, Voice, "|", "send Canvas/ARPage AnyCuttingButtonCatapult", cut, "|",
            "send " + rotateX + " OnPointDownAction", "set " + rotateX + " 0.9", cut, "|", "send " + rotateX + " OnPointUpAction", cut, "|",
            "click Canvas/ARPage/anyCuttingBtn", Model, Page);
        Assert.Contains("  Quad\n", s[0]);
        Assert.Contains("RotateX [slider 0.5]", s[0]);
        Assert.Contains("functionNameDefinitionText \"任意剖面展示\"", s[0]);
        Assert.Contains("[audio transformer_cutting playing]", s[0]);
        Assert.Contains("ViewButtons [anim isOffset]", s[1]);
        Assert.Contains("ViewBtn6 [button]", s[1]);
        Assert.DoesNotContain("Frame", s[1]);
        // While pressed, the slider prints its Background and Fill Area children. On release it is
        // back at 0.5 and Background is gone.
        Assert.Contains("RotateX [slider 0.9]\n    Background\n    Fill Area", s[2]);
        Assert.DoesNotContain("Frame", s[2]);
        Assert.Contains("RotateX [slider 0.5]", s[3]);
        Assert.DoesNotContain("Background", s[3]);
        Assert.DoesNotContain("Quad", s[4]);
        Assert.DoesNotContain("AnyCuttingParent", s[4]);
    }

    [Fact]
    public void ProjectionShowsThePlanesAndAChoiceKeepsOnlyItsView()
    {
        using var app = ArBook.Open("Magnet");
        // Five steps: the model before projection; projection on, showing MainView and VerticaView
        // each with a MaskUI; the lateral-view handler keeping only LateralView; the same handler
        // again restoring Appear and MainView; projection off.
        string[] s = app.Steps(Model, "|", "click Canvas/ARPage/dropShadowBtn", Model, Page, "|",
            "send Canvas/ARPage DropShadowPlaneLateralView", Model, Page, Voice, "|", "send Canvas/ARPage DropShadowPlaneLateralView", Model, "|",
            "click Canvas/ARPage/dropShadowBtn", Model, Page);
        Assert.DoesNotContain("MainView", s[0]);
        Assert.Contains("dropShadowBtn [button] [anim isOffset] sprite=closeDropShadowImage", s[1]);
        Assert.Contains("    MainView\n      MaskUI", s[1]);
        Assert.Contains("    VerticaView\n      MaskUI", s[1]);
        Assert.Contains("functionNameDefinitionText \"模型投影\"", s[1]);
        Assert.Contains("DropShadowChoiceBtn2 [button]\n      Image", s[2]);
        Assert.Contains("Model [anim LateralView", s[2]);
        Assert.Contains("    LateralView\n", s[2]);
        Assert.DoesNotContain("MainView", s[2]);
        Assert.Contains("[audio magnet_view playing]", s[2]);
        Assert.Contains("Model [anim Appear", s[3]);
        Assert.Contains("    MainView\n", s[3]);
        Assert.DoesNotContain("Faces", s[4]);
        Assert.Contains("dropShadowBtn [button] sprite=openDropShadowImage", s[4]);
    }

    [Fact]
    public void VideoPlaysWithTheTargetAndRewindsWhenItGoes()
    {
        using var app = ArBook.Open("Motor");
        // The video plays while Motor is found. ReturnToScan rewinds that same video and removes
        // its parent from the page.
        string[] s = app.Steps(Page, "|", "send Canvas/ARPage ReturnToScan", Page);
        Assert.Contains("PlayVideoParent Video(http://203.0.113.15:8080/video/10001/motor.mp4, playing)", s[0]);
        Assert.Contains("VCR: rewind http://203.0.113.15:8080/video/10001/motor.mp4", s[1]);
        Assert.DoesNotContain("PlayVideoParent", s[1]);
    }

    [Fact]
    public void AHotpointOpensTheDetailSubPageAndBackReturnsToTheTarget()
    {
        using var app = ArBook.Open("Multimeter");
        // Three steps. Exploding Multimeter and clicking ProbeHot replaces it with ProbeDetail and
        // the SubPage. A hotpoint on the detail shows Tip with its audio. BackToTarget restores
        // Multimeter and the AR page.
        string[] s = app.Steps("click Canvas/ARPage/openBtn", "click \"ARManager/ModelRoot/Multimeter(Clone)/Canvas/ProbeHot\"", Model, Screen, "|",
            "click \"ARManager/ModelRoot/ProbeDetail(Clone)/Canvas/TipHot\"", Model, Voice, "|", "send Canvas/SubPage BackToTarget", Model, Screen);
        Assert.Contains("  ProbeDetail(Clone)\n", s[0]);
        Assert.DoesNotContain("Multimeter(Clone)", s[0]);
        Assert.Contains("  SubPage\n    BackBtn [button]", s[0]);
        Assert.DoesNotContain("ARPage", s[0]);
        Assert.Contains("    Tip\n", s[1]);
        Assert.Contains("TipHot sprite=openHotPointImage [button]", s[1]);
        Assert.Contains("[audio probe_tip playing]", s[1]);
        Assert.DoesNotContain("ProbeDetail", s[2]);
        // The model returns still on its open animation, so the exploded state survives the
        // sub-page visit.
        Assert.Contains("  Multimeter(Clone) [anim open", s[2]);
        Assert.Contains("  ARPage\n", s[2]);
        Assert.DoesNotContain("SubPage", s[2]);
    }

    [Fact]
    public void TurningTheKnobToAPositionPlaysItAndBackResetsIt()
    {
        using var app = ArBook.Open("Multimeter");
        // The 60-unit drag follows the hotpoint click by 0.2 s. 2.5 s after the drag, the knob
        // reads 60° and locked, and Take 000 plays with its audio.
        string[] s = app.Steps("click Canvas/ARPage/openBtn", "click \"ARManager/ModelRoot/Multimeter(Clone)/Canvas/KnobHot\"", "wait 0.2",
            "drag 60 0", "wait 2.5", Model, Voice, "|", "click Canvas/SubPage/BackBtn", Model);
        Assert.Contains("Knob Knob(60°, locked)", s[0]);
        Assert.Contains("KnobDetail(Clone) [anim Take 000", s[0]);
        Assert.Contains("[audio knob_voltage playing]", s[0]);
        // Back resets the knob to 0° and the detail model to Appear.
        Assert.Contains("Knob Knob(0°)", s[1]);
        Assert.Contains("KnobDetail(Clone) [anim Appear", s[1]);
    }

    [Fact]
    public void AnAmmeterRangeMeasuresOnTheSubPageAndBackResetsTheDisplay()
    {
        using var app = ArBook.Open("Ammeter");
        // Four steps. Play, then Range06, opens the SubPage with its animation and two audio
        // lines. 3 s later the display reads 0.36. Back plus BackToTarget zero the display and
        // return to Appear with the play sprite. Play again runs past 0.5 s.
        string[] s = app.Steps("click Canvas/ARPage/playBtn", "click \"ARManager/ModelRoot/Ammeter(Clone)/Canvas/Range06\"", Model, Screen, Voice, "|", "wait 3", Model, "|",
            "click Canvas/SubPage/BackBtn", "send Canvas/SubPage BackToTarget", Model, Page, "|", "click Canvas/ARPage/playBtn", "wait 0.5", Model, Page);
        Assert.Contains("Ammeter(Clone) [anim Range06", s[0]);
        Assert.Contains("  SubPage\n", s[0]);
        Assert.DoesNotContain("ARPage", s[0]);
        Assert.Contains("audio: play ammeter_range06", s[0]);
        Assert.Contains("[audio ammeter_step1 playing]", s[0]);
        Assert.Contains("Text \"0.36\"", s[1]);
        Assert.Contains("Text \"0.00\"", s[2]);
        Assert.Contains("Ammeter(Clone) [anim Appear", s[2]);
        Assert.Contains("playBtn [button] sprite=playImage", s[2]);
        Assert.Matches(@"Ammeter\(Clone\) \[anim play [\d.]+s\]", s[3]);
        Assert.Contains("playBtn [button] sprite=pauseImage", s[3]);
    }

    [Fact]
    public void AfterPlayIsPausedARangeStillPlaysItsAnimation()
    {
        using var app = ArBook.Open("Ammeter");
        // Play is paused before Range06 is clicked. 0.5 s later the Range06 animation is running,
        // with no pause mark in the print.
        string s = app.Steps("click Canvas/ARPage/playBtn", "click Canvas/ARPage/playBtn",
            "click \"ARManager/ModelRoot/Ammeter(Clone)/Canvas/Range06\"", "wait 0.5", Model)[0];
        Assert.Matches(@"Ammeter\(Clone\) \[anim Range06 [\d.]+s\]", s);
    }

    [Fact]
    public void TheKnobTimesEachPositionAfresh()
    {
        using var app = ArBook.Open("Multimeter");
        // Timeline from the first drag at t=0: the second drag at t=1.5 makes 120°. At 0.8 s after
        // it the model is still on Appear. At 2.4 s after it, Take 001 plays for the new position.
        string[] s = app.Steps("click Canvas/ARPage/openBtn", "click \"ARManager/ModelRoot/Multimeter(Clone)/Canvas/KnobHot\"", "wait 0.2",
            "drag 60 0", "wait 1.5", "drag 60 0", "wait 0.8", Model, "|", "wait 1.6", Model);
        Assert.Contains("Knob Knob(120°)", s[0]);
        Assert.Contains("KnobDetail(Clone) [anim Appear", s[0]);
        Assert.Contains("KnobDetail(Clone) [anim Take 001", s[1]);
    }

    [Fact]
    public void TheSliderPlaysTheAnimationAndSoundOfItsValue()
    {
        using var app = ArBook.Open("Rheostat");
        // The slider is set to 2 and its change handler sent. Then, while the slider is pressed, a
        // drag and a pinch must leave the model with no rot or scale. All checks sit in one step.
        string s = app.Steps("set \"ARManager/ModelRoot/Rheostat(Clone)/TempSlider\" 2",
            "send \"ARManager/ModelRoot/Rheostat(Clone)/TempSlider\" ValueChangeOperation", Model, Voice,
            "send \"ARManager/ModelRoot/Rheostat(Clone)/TempSlider\" OnPointDownAction", "drag 40 0", "pinch 100", Model)[0];
        Assert.Contains("TempSlider [slider 2]", s);
        Assert.DoesNotMatch(@"Rheostat\(Clone\) [^\n]*(rot|scale)=", s);
        Assert.Contains("Rheostat(Clone) [anim play2", s);
        Assert.Contains("[audio rheostat_high playing]", s);
    }

    [Fact]
    public void AnimationEventsHideAPartAndResetTheModelAfterTheirDelay()
    {
        using var app = ArBook.Open("Motor");
        // At 0.8 s into play, an animation event has hidden Casing. 3 s later a delayed reset has
        // restored Casing, Appear and the play sprite, and the audio is stopped.
        string[] s = app.Steps("click Canvas/ARPage/playBtn", "wait 0.8", Model, "|", "wait 3", Model, Page, Voice);
        Assert.Contains("Motor(Clone) [anim play", s[0]);
        Assert.DoesNotContain("Casing", s[0]);
        Assert.Contains("    Casing\n", s[1]);
        Assert.Contains("Motor(Clone) [anim Appear", s[1]);
        Assert.Contains("playBtn [button] sprite=playImage", s[1]);
        Assert.Contains("[audio motor_principle stopped]", s[1]);
    }
}

/// <summary>Job 9: the scripts the sample models carry.</summary>
public class ARModelScriptTests
{
    [Fact]
    public void ANoteHotpointShowsAndHidesItsIntroduction()
    {
        using var app = ArBook.Open("Relay");
        // Clicking the spring note toggles its introduction: first hidden, then shown with audio
        // while TerminalIntro stays hidden, then hidden again.
        const string note = "click \"ARManager/ModelRoot/Relay(Clone)/Notes/Canvas/SpringNote\"";
        string[] s = app.Steps(Model, "|", note, Model, Voice, "|", note, Model);
        Assert.DoesNotContain("SpringIntro", s[0]);
        Assert.Contains("SpringIntro \"弹簧：断电时把衔铁拉回\"", s[1]);
        Assert.DoesNotContain("TerminalIntro", s[1]);
        Assert.Contains("[audio relay_spring playing]", s[1]);
        Assert.DoesNotContain("SpringIntro", s[2]);
    }

    [Fact]
    public void NotesSetToShowAtFirstShowTheirIntroductionsUntilClicked()
    {
        using var app = ArBook.Open("Relay");
        const string note = "click \"ARManager/ModelRoot/Relay(Clone)/Notes/Canvas/SpringNote\"";
        // Returning to scan drops the Relay clone. The prefab's Notes field isDefaultOn is set
        // true, and seeing Relay again spawns a clone from the changed prefab, so both
        // introductions show until the spring note is clicked.
        string[] s = app.Steps("click Canvas/ARPage/returnBtn", "field Prefabs/Relay/Notes isDefaultOn true", "see Relay", "wait 1", Model, "|", note, Model);
        Assert.Contains("SpringIntro \"弹簧：断电时把衔铁拉回\"", s[0]);
        Assert.Contains("TerminalIntro", s[0]);
        Assert.DoesNotContain("SpringIntro", s[1]);
        Assert.Contains("TerminalIntro", s[1]);
    }

    [Fact]
    public void DragTurnsAndPinchScalesTheModel()
    {
        using var app = ArBook.Open("Circuit");
        // Six steps act on the same clone one after another, so each step's transform builds on
        // the last.
        string[] s = app.Steps(Model, "|", "drag 40 0", Model, "|", "pinch 100", Model, "|", "pinch 300", Model, "|",
            "pinch -150", Model, "|", "click Canvas/ARPage/playBtn", Model);
        Assert.Contains("Circuit(Clone) [anim", s[0]);
        // The second line of the first print, expected to be the clone's own line, must carry no
        // rot.
        Assert.DoesNotContain("rot=", s[0].Split('\n')[1]);
        // A 40-unit drag gives yaw 340, a 20° turn the other way. The trailing newline shows that
        // no scale is printed yet.
        Assert.Matches(@"Circuit\(Clone\) \[anim [^\]]*\] rot=\(0,340,0\)\n", s[1]);
        // The expected scales are 1.5 after pinch 100, 2 after a further pinch 300, and 0.5 after
        // pinch -150. The rotation is kept throughout.
        Assert.Matches(@"Circuit\(Clone\) \[anim [^\]]*\] rot=\(0,340,0\) scale=\(1.5,1.5,1.5\)", s[2]);
        Assert.Contains("scale=(2,2,2)", s[3]);
        Assert.Contains("scale=(0.5,0.5,0.5)", s[4]);
        // Play clears both rot and scale, so the clone's line ends at the animation bracket.
        Assert.Matches(@"Circuit\(Clone\) \[anim [^\]]*\]\n", s[5]);
    }

    [Fact]
    public void TheMotorsPartsTurnAndItsLabelFacesTheCamera()
    {
        using var app = ArBook.Open("Motor");
        string s = app.Steps(Model)[0];
        // Rotor turns about y and Fan about z by some angle; Label only needs some rotation.
        Assert.Matches(@"\n    Rotor rot=\(0,[\d.]+,0\)", s);
        Assert.Matches(@"\n    Fan rot=\(0,0,[\d.]+\)", s);
        Assert.Matches(@"\n    Label rot=\(", s);
    }

    [Fact]
    public void TheBoardsButtonsPlayAMeasurementAndGoWithTheModel()
    {
        using var app = ArBook.Open("Ammeter");
        // Two steps. The board's Parallel button plays its measurement, caption, first audio and
        // reading. After ReturnToScan, the console reports that PeculiarCanvas no longer exists.
        string[] s = app.Steps("click PeculiarCanvas/Parallel", "wait 4", Model, Page, "|", "send Canvas/ARPage ReturnToScan", "show PeculiarCanvas");
        Assert.Contains("Board [anim Parallel", s[0]);
        Assert.Contains("functionNameDefinitionText \"并联电路测电流\"", s[0]);
        Assert.Contains("audio: play parallel_step0", s[0]);
        Assert.Contains("Text \"0.48\"", s[0]);
        Assert.Contains("console: no object PeculiarCanvas", s[1]);
    }
}
