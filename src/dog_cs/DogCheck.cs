/*
 * Verifies that a license dongle is present and responding. Init runs CheckKey and either returns
 * true or throws an ArgumentException whose message is the dongle status name. CheckKey logs into
 * feature 1, passes a randomly chosen 16-byte block from EncryptionArray through the dongle's
 * encrypt and then decrypt calls, and checks that the round trip restores the original bytes
 * before logging out. A mismatch is reported as InternalError.
 */
using System;
using System.Security.Cryptography;
using SuperDog;

namespace Dog
{
    public class DogCheck
    {
        internal const string VendorDog0 = "245820169";    //项目加密狗维码号  CCD 0
        internal const string VendorDog1 = "935750236"; // 项目加密狗维码号  CCD 1
        internal const string VendorDog2 = "1170546551"; // 项目加密狗维码号  CCD 2
        internal const string VendorDog3 = "1597526316"; // 项目加密狗维码号  CCD 3
        internal const string VendorDog4 = "786958064"; // 项目加密狗维码号  CCD 4
        internal const string VendorDog5 = "1493929011"; // 项目加密狗维码号  CCD 5
        internal const string VendorDog6 = "530071156"; // 项目加密狗维码号  CCD 6
        internal const string VendorDog7 = "2043097489"; // 项目加密狗维码号  CCD 7
        internal const string VendorDog8 = "1163607524"; // 项目加密狗维码号  CCD 8
        internal const string VendorDog9 = "1132951581"; // 项目加密狗维码号  CCD 9
        internal const string VendorDog10 = "613368475"; // 项目加密狗维码号  CCD 10
        internal const string VendorDog11 = "22009854"; // 项目加密狗维码号  CCD 11
        internal const string VendorDog12 = "1228602892"; // 项目加密狗维码号  CCD 12
        internal const string VendorDog13 = "1484316520"; // 项目加密狗维码号  CCD 13
        internal const string VendorDog14 = "2005207753"; // 项目加密狗维码号  CCD 14
        internal const string VendorDog15 = "45666704"; // 项目加密狗维码号  CCD 15
        internal const string VendorDog16 = "1294066184"; // 项目加密狗维码号  CCD 16
        internal const string VendorDog17 = "1172971732"; // 项目加密狗维码号  CCD 17
        internal const string VendorDog18 = "1128552758"; // 项目加密狗维码号  CCD 18
        internal const string VendorDog19 = "651592511"; // 项目加密狗维码号  CCD 19
        internal const string VendorDog20 = "1180118920"; // 项目加密狗维码号  CCD 20
        internal const string VendorDog21 = "959490046"; // 项目加密狗维码号  CCD 21
        internal const string VendorDog22 = "54915225"; // 项目加密狗维码号  CCD 22
        internal const string VendorDog23 = "2072050106"; // 项目加密狗维码号  CCD 23
        internal const string VendorDog24 = "1416902775"; // 项目加密狗维码号  CCD 24
        internal const string VendorDog25 = "991756942"; // 项目加密狗维码号  CCD 25
        internal const string VendorDog26 = "1662290250"; // 项目加密狗维码号  CCD 26
        /// <summary>
        /// Callers get true or an exception, never false, so startup code must catch
        /// ArgumentException to handle a missing or failing dongle.
        /// </summary>
        public static bool Init()
        {
            DogStatus status = CheckKey();
            if (status == DogStatus.StatusOk) return true;
            else throw new ArgumentException(status.ToString());
        }

        private static DogStatus CheckKey()
        {
            EncryptionArray Encrypt = new EncryptionArray();
            string scopexml = "<dogscope />";
            DogStatus status = DogStatus.StatusOk;
            try
            {
                // Targets feature 1 of the dongle.
                SuperDog.Dog dog = new SuperDog.Dog(new DogFeature(DogFeature.FromFeature(1).Feature));
                //狗登陆，单用户                
                status = dog.Login(
                "VENDOR_CODE_PLACEHOLDER", scopexml);
                if (status == DogStatus.StatusOk)
                {
                    byte[] randomBytes = new byte[4];
                    using (RandomNumberGenerator rng = RandomNumberGenerator.Create()) rng.GetBytes(randomBytes);
                    // Picks a row from 0 to 499 using a cryptographic random source, so each run
                    // tests a different block; this requires EncryptionArray to have at least 500
                    // rows.
                    int index = (int)(BitConverter.ToUInt32(randomBytes, 0) % 500);
                    //加解密
                    Byte[] bBuffer = new Byte[16];
                    // Copies the first 16 bytes of column 0 of that row, so each such entry must
                    // hold at least 16 bytes.
                    for (int i = 0; i <= 15; i++)
                        bBuffer[i] = Encrypt.encryptionArray[index, 0][i];




                    // Encrypt and then Decrypt are both applied to bBuffer, which is afterwards
                    // compared with the source block.
                    status = dog.Encrypt(bBuffer);
                    if (status != DogStatus.StatusOk)
                        return status;

                    status = dog.Decrypt(bBuffer);
                    if (status != DogStatus.StatusOk)
                        return status;

                    for (int i = 0; i <= 15; i++)
                    {
                        // Any byte that differs from the source block means the round trip failed.
                        if ((bBuffer[i] ^ Encrypt.encryptionArray[index, 0][i]) != 0)
                        {
                            //退出登陆
                            dog.Logout();
                            return DogStatus.InternalError;
                        }
                    }

                    //退出登陆
                    status = dog.Logout();
                    //释放资源
                    dog.Dispose();

                    return status;
                }
                return status;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
                return status;
            }
        }
    }
}
