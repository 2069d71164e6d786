/// <summary>
/// The result behind a phrase's prompt; its Presentation is the phrase's PromptPresentation.
/// </summary>
public class PromptResult : HintResult
{
    public override HintType HType { get { return HintType.PROMPT; } }
}
