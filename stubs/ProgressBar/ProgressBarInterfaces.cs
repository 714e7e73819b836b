// Stand-in for the progress bar package's interfaces (ProgressBar.IIncrementable, IDecrementable):
// just the members ProgressRadialBehaviour implements; values are steps in percent.
namespace ProgressBar
{
    public interface IIncrementable
    {
        void IncrementValue(float inc);
    }

    public interface IDecrementable
    {
        void DecrementValue(float dec);
    }
}
