using SolmeTix.Extended.Core;

/// <summary>
/// A page that keeps the bundle it was last handed.
/// </summary>
public class RecordingPage : ExtendedPageVM
{
    public IPageVMBundle Bundle { get; private set; }

    public override void PassArguments(IPageVMBundle bundle)
    {
        base.PassArguments(bundle);
        Bundle = bundle;
    }
}

public class HomePage : RecordingPage
{
}

public class AskPage : RecordingPage
{
}
