// Stand-in for the SuperDog dongle API (the USB licence key and its runtime), which is a device and not
// rebuilt: no key is ever present, so Login always refuses, whatever the vendor code, scope, date or setting.
using System;

namespace SuperDog
{
    public enum DogStatus
    {
        StatusOk = 0,
        InternalError = 4,
        DogNotFound = 7
    }

    public class DogFeature
    {
        public DogFeature(int feature)
        {
            Feature = feature;
        }

        public int Feature { get; }

        public static DogFeature FromFeature(int feature) => new DogFeature(feature);
    }

    public class Dog : IDisposable
    {
        private readonly DogFeature feature;

        public Dog(DogFeature feature)
        {
            this.feature = feature;
        }

        /// <summary>No key is attached: always DogNotFound.</summary>
        public DogStatus Login(string vendorCode, string scope) => DogStatus.DogNotFound;

        public DogStatus Encrypt(byte[] data) => DogStatus.DogNotFound;

        public DogStatus Decrypt(byte[] data) => DogStatus.DogNotFound;

        public DogStatus Logout() => DogStatus.DogNotFound;

        public void Dispose() { }
    }
}
