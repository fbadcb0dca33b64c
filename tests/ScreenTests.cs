/*
 * Checks the layout the form draws, where each frame is text with one widget per line giving kind,
 * x, y, width, height and content. The assertions match exact coordinates. The tests cover the
 * start screen, typing into a clicked field, the device combo list, rows that draw no widget,
 * touch scrolling with inertia and the exit button.
 */
using System.Text.RegularExpressions;
using UnityEngine;

public class ScreenTests
{
    [Fact]
    public void StartShowsTitleFormAndLogo()
    {
        string frame = Play.LastFrame(Play.Scene());
        Assert.Contains("label 0 0 1024 30 ElvivoDB: registrazione device per esecuzione esercizi.", frame);
        foreach (string row in new[] { "Nome", "Cognome", "Email" })
            Assert.Matches("label 22 \\d+ 984 60 " + row + "\ntextfield ", frame);
        Assert.Contains("button 541 253 443 42 PDiagnoseAnalyser", frame);
        Assert.Contains("button 807 313 177 42 Esegui", frame);
        Assert.Contains("ID = " + SystemInfo.deviceUniqueIdentifier, frame);
        Assert.Contains("button 689 533 295 42 Esci dalla registrazione", frame);
        Assert.Contains("texture 864 688 160 80 JalverelLogo", frame);
    }

    [Fact]
    public void TypingFillsTheClickedField()
    {
        // The click selects the field under it, so the typed text lands in Nome at y 73 while
        // Cognome at 133 stays empty.
        string frame = Play.LastFrame(Play.Scene("click 600 94", "type Mario"));
        Assert.Contains("textfield 541 73 443 42 Mario\n", frame);
        Assert.Contains("textfield 541 133 443 42 \n", frame);
    }

    [Fact]
    public void ComboListsTheDevicesAndPicksOne()
    {
        string open = Play.LastFrame(Play.Scene("click 700 274"));
        // Opening the list draws the current choice at 253 and then every device in rows 42 apart,
        // which pushes Esegui from 313 down to 649.
        Assert.Contains("button 541 253 443 42 PDiagnoseAnalyser\nbutton 541 295 443 42 PDiagnoseAnalyser\nbutton 541 337 443 42 NeuroRiab\n"
            + "button 541 379 443 42 PD-MotionMonitor\nbutton 541 421 443 42 Finger Tapping Analyzer\nbutton 541 463 443 42 Movement Time Analyzer\n"
            + "button 541 505 443 42 PD-ADLMonitor\nbutton 541 547 443 42 Daily Living Related\nbutton 541 589 443 42 FOGReducer\n", open);
        Assert.Contains("button 807 649 177 42 Esegui", open);

        string picked = Play.LastFrame(Play.Scene("click 700 274", "click 700 358"));
        // After the pick the list closes, NeuroRiab becomes the shown choice and Esegui returns to
        // 313.
        Assert.Contains("button 541 253 443 42 NeuroRiab\nlabel 22 304 984 60 \nbutton 807 313 177 42 Esegui", picked);
    }

    [Fact]
    public void RowsWithoutALabelOrAWidgetKeepTheirPlace()
    {
        GuiManager gui = new GameObject("GuiManager").AddComponent<GuiManager>();
        gui.enabled = true;
        gui.guiList.Add(new GuiManager.GuiType(GuiManager.guiType.Label, "Prima") { Height = 60 });
        gui.guiList.Add(new GuiManager.GuiType(GuiManager.guiType.Toggle, "true", "Attivo", 60));
        gui.guiList.Add(new GuiManager.GuiType(GuiManager.guiType.Label, "Dopo", "Dopo", 60));
        // The Toggle row draws nothing between the two labels, yet Dopo still sits two 60 high
        // rows below the first label: 44 + 120 = 164.
        Assert.Contains("label 22 44 984 60 \nlabel 22 164 984 60 Dopo", Play.LastFrame(Play.Run()));
    }

    [Fact]
    public void TouchScrollsTheFormWithInertia()
    {
        // At 800 by 500 the form is narrower, so Esegui is drawn at x 610 with width 134; the drag
        // moves the finger up 20 and then 20 more.
        string output = Play.Scene("resize 800 500", "touch began 400 300", "touch moved 400 280", "touch moved 400 260", "touch ended 400 260", "wait 1");
        List<int> eseguiY = Regex.Matches(output, "button 610 (\\d+) 134 42 Esegui").Select(m => int.Parse(m.Groups[1].Value)).ToList();
        // The first frames follow the finger exactly, 313, 293, 273, and after the release and a
        // one second wait inertia has carried the form further up.
        Assert.Equal(new[] { 313, 293, 273 }, eseguiY.Take(3));
        Assert.True(eseguiY.Last() < 273);
    }

    [Fact]
    public void EsciEndsTheProgram()
    {
        // The click at 800 554 hits Esci, so no later input is drawn and the typed text never
        // appears.
        Assert.DoesNotContain("Mario", Play.Scene("click 800 554", "click 600 94", "type Mario"));
    }
}
