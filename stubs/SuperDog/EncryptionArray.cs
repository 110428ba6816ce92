// Stand-in for the encryption table that comes with the dongle vendor's tooling: 500 rows of 16 bytes,
// read by DogCheck as encryptionArray[index, 0][i]. It holds no key material; the stand-in dongle refuses before it is read.
namespace SuperDog
{
    public class EncryptionArray
    {
        public byte[,][] encryptionArray = new byte[500, 1][];

        public EncryptionArray()
        {
            for (int i = 0; i < 500; i++)
                encryptionArray[i, 0] = new byte[16];
        }
    }
}
