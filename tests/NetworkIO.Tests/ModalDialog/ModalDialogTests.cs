using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.ModalDialogLib;
using PRIRORA.UtilsLib;
using Xunit;

/// <summary>
/// The dialog manager as the programs start it: InitStandAloneClient with the program's display.
/// The programs' displays are WPF windows, so a recording display stands in for them here; it is
/// handed in once, as the programs do, since each call adds another set of MODAL commands.
/// </summary>
[Collection("Console")]
public class ModalDialogTests
{
    private sealed class RecordingDisplay : IModalDialogDisplay
    {
        public readonly List<DisplayData> Shown = new List<DisplayData>();
        public readonly List<Guid> Hidden = new List<Guid>();

        public event DialogStatusChangeEventHandler DialogStatusChange;
        public event EventHandler<DialogResponseDataEventArgs> ResponseCallback;

        public void Display(DisplayData displayData) { Shown.Add(displayData); }
        public void Hide(Guid id) { Hidden.Add(id); }

        public void Answer(Guid id, ResponseType type)
        {
            ResponseCallback?.Invoke(this, new DialogResponseDataEventArgs(new DialogResponseData(id, type)));
        }
    }

    private static readonly RecordingDisplay Display = StartDialogs();

    private static RecordingDisplay StartDialogs()
    {
        var display = new RecordingDisplay();
        Singleton<ModalDialog>.Instance.InitStandAloneClient(display);
        return display;
    }

    private static ModalDialogManager Manager
    {
        get { return Singleton<ModalDialog>.Instance.DialogManager; }
    }

    [Fact]
    public void RequestReachesTheDisplayAndTheAnswerComesBack()
    {
        var request = new RequestData(DialogType.UserPrompt, "Save", "Save the show?") { ButtonType = UserPromptButtonType.YesNo };

        Guid id = Manager.ShowDialog(request);
        DisplayData shown = Display.Shown.Last();
        Display.Answer(id, ResponseType.Yes);

        Assert.Equal(id, shown.DataId);
        Assert.Equal("Save the show?", shown.BodyText);
        Assert.Equal(UserPromptButtonType.YesNo, shown.ButtonType);
        Assert.True(request.WaitForResponseData(1000));
        Assert.Equal(ResponseType.Yes, request.Response.Type);
        Assert.Equal(id, Display.Hidden.Last());
    }

    [Fact]
    public void HigherDialogTypeIsShownFirstAndTheOtherReturnsWhenItCloses()
    {
        Guid prompt = Manager.ShowDialog(new RequestData(DialogType.UserPrompt, "Prompt", "text"));
        Guid locked = Manager.ShowDialog(new RequestData(DialogType.SurfaceLock, "Lock", "text"));
        Guid stillLocked = Display.Shown.Last().DataId;

        Manager.HideDialog(locked);
        Guid afterUnlock = Display.Shown.Last().DataId;
        Manager.HideDialog(prompt);

        Assert.Equal(locked, stillLocked);
        Assert.Equal(prompt, afterUnlock);
        Assert.Equal(prompt, Display.Hidden.Last());
    }

    [Fact]
    public void ModalLevelShowsADialogAndListsIt()
    {
        var output = new StringWriter();
        var consoleOut = Console.Out;
        var consoleIn = Console.In;
        Console.SetOut(output);
        Console.SetIn(new StringReader("MODAL NEWOK Tested OkCancel\nMODAL SHOWMDM\n"));
        try
        {
            Singleton<Interp>.Instance.SetWriter(output);
            Singleton<Interp>.Instance.RootPrompt = "Root";
            Singleton<Interp>.Instance.CmdInterpLoop(null, "-B");
        }
        finally
        {
            Console.SetOut(consoleOut);
            Console.SetIn(consoleIn);
        }
        DisplayData shown = Display.Shown.Last();
        Display.Answer(shown.DataId, ResponseType.Cancel);

        Assert.Equal("Tested", shown.TitleText);
        Assert.Equal(UserPromptButtonType.OkCancel, shown.ButtonType);
        Assert.Contains("1 Local dialogs:", output.ToString());
        Assert.Contains(":id=" + shown.DataId + ":Tested:UserPrompt:", output.ToString());
    }
}
