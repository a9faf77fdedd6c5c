/*
 * A base storage that keeps the generic function it was constructed for and exposes it read-only.
 */
namespace PRIRORA.GenericFunctionLib {
    public abstract class StorageGenericStorage : GenericStorage {
        private readonly GenericFunction _genericFunction;

        public StorageGenericStorage(GenericFunction genericFunction) {
            _genericFunction = genericFunction;
        }

        public GenericFunction GenericFunction {
            get { return _genericFunction; }
        }
    }
}
