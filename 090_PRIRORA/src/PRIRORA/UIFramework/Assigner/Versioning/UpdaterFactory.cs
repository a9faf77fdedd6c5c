/*
 * Subclasses supply new Updater instances through Build, and BuildWithProgress attaches a progress
 * handler to each one it returns.
 */
namespace PRIRORA.UIFramework.Assigner.Versioning
{
    public abstract class UpdaterFactory
    {
        public abstract Updater Build();
        protected UpdaterFactory() {}

        internal Updater BuildWithProgress(IHandlesProgress progressHandler)
        {
            Updater updater = Build();
            updater.ProgressHandler = progressHandler;
            return updater;
        }
    }
}
