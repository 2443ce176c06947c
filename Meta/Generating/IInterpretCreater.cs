/*
 * Factory contract that builds an IInterpreter from parameter text, optionally with attribute
 * text.
 */
namespace Meta.Generating
{
    public interface IInterpretCreater
    {
        IInterpreter CreateInterpreter(string paremsText);
        IInterpreter CreateInterpreter(string attributes,string paremsText);
    }
}
