/*
 * Contract for anything whose ongoing work can be stopped through Cancel.
 */
namespace LandeRo
{
    public interface ICancellable
    {
        public void Cancel();
    }
}
