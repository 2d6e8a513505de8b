using System;
using SM_Core;

public class IGCryptoUtils : CryptoUtils
{
    public enum DataType
    {
        UserStatistic,
        SaveFile,
        ServerAnswer,
        ClientToServer,
        EditorToServer,
        Balance,
        Promotions,
        ServerConfig,
        HostToServer,
        Number
    }

    static IGCryptoUtils()
    {
        CryptoUtils.Crypter = new IGCrypter();
    }
        
    [System.Diagnostics.DebuggerStepThrough]
    [System.Diagnostics.Conditional("DEBUG_IG_CRYPTO_UTILS")]
    private static void Log(string msg)
    {
        #if DEBUG_IG_CRYPTO_UTILS
        UnityEngine.Debug.LogWarning("IGCryptoUtils::" + msg);
        #endif
    }

    public static void Init()
    {}

    static public byte[] Decrypt(byte[] data, DataType dataType, string deviceUniqueIdentifier = null, string vendorId = null)
    {
        if (data == null)
        {
            throw new ArgumentNullException("data");
        }

        byte[] decryptedServerAnswer = null;
        switch (dataType)
        {
            case DataType.SaveFile:
                decryptedServerAnswer = DecryptRijndael(data, SecurityManager.GetDeviceUniqueIdentifier() + "SAVE_FILE_KEY_PLACEHOLDER");
                break;
            case DataType.ServerAnswer:
                decryptedServerAnswer = DecryptCombine(data, "CLIENT_RSA_PRIVATE_KEY_PLACEHOLDER");
                break;
            default:
                Assert.Throw("Unknown data type " + dataType);
                break;
        }
        return decryptedServerAnswer;
    }
        
    static public byte[] Encrypt(byte[] data, DataType dataType)
    {
        byte[] encryptedData = null;
        switch (dataType)
        {
            case DataType.SaveFile:
                encryptedData = EncryptRijndael(data, SecurityManager.GetDeviceUniqueIdentifier() + "SAVE_FILE_KEY_PLACEHOLDER");
                break;
            case DataType.ClientToServer:
            case DataType.EditorToServer:
                encryptedData = EncryptCombine(data, "<RSAKeyValue><Modulus>gMwupDhtmIA9TwbACVBiK1WflEeex60t4FFgOqIUCmSnCxb4lGXDR4nOa7UAfQksUfZPKIMXv79Mcnduvk2ACq88FCYvdsNusPeiwm1wVlALv8i5sB2B0BAVahGUHR6PZAyFWwYl+H9N75AazqfAvPayXm6UEW1qDUUc6KpASQM=</Modulus><Exponent>EQ==</Exponent></RSAKeyValue>");
                break;
            default:
                Assert.Throw("Unknown data type " + dataType);
                break;
        }
        return encryptedData;
    }
        
    static public byte[] GetHash(byte[] data, DataType dataType)
    {
        byte[] hashData = null;
        switch (dataType)
        {
            case DataType.SaveFile:
                hashData = GetHashMD5(data, "SAVE_FILE_HASH_SALT_PLACEHOLDER");
                break;
            default:
                Assert.Throw("Unknown data type " + dataType);
                break;
        }
        return hashData;
    }

    static public byte[] SignData (byte[] data, DataType dataType, string xmlPrivateKey = "")
    {
        byte[] signedData = null;
        switch (dataType)
        {
            case DataType.Balance:
            case DataType.Promotions:
            case DataType.ServerConfig:
                if (xmlPrivateKey != String.Empty)
                {
                    signedData = CryptoUtils.SignData(data, xmlPrivateKey);
                }
                else
                {
                    Assert.Throw("Signing of " + dataType + "-data allowed only from Editor with manual input of RSA-key in security reasons!");
                }
                break;
            case DataType.EditorToServer:
                signedData = CryptoUtils.SignData(data, "EDITOR_RSA_PRIVATE_KEY_PLACEHOLDER");
                break;
            case DataType.ClientToServer:
                signedData = CryptoUtils.SignData(data, "CLIENT_RSA_PRIVATE_KEY_PLACEHOLDER");
                break;
                case DataType.HostToServer:
                    signedData = CryptoUtils.SignData(data, "HOST_RSA_PRIVATE_KEY_PLACEHOLDER");
                    break;
            default:
                Assert.Throw("Unknown data type " + dataType);
                break;
        }
        return signedData;
    }
    
    static public bool VerifySign (byte[] data, byte[] signature, DataType dataType, string xmlPublicKey = "")
    {
        bool isVerify = false; 
        switch (dataType)
        {
            case DataType.Balance:
                string xmlKeyString = "<RSAKeyValue><Modulus>q0Q+pntoDrB+GxT+SajkExs/iubrYpSkqL4uBp9409u3PM7/KLfR9xWyTuJxZ6ZzCOgWu+4azkFsPVFA6A3RdlXVlmeqmbRVvlCGlpstxrEtJ/pspdEH0SzMJdrB4I76K7Glc+02dIKN2yrO2/0cGtf2lxQ/M7etjYHx9q/MgMM=</Modulus><Exponent>EQ==</Exponent></RSAKeyValue>";
                    isVerify = CryptoUtils.VerifySign (data, signature, xmlKeyString);
                    break;
            case DataType.Promotions:
                xmlKeyString = "<RSAKeyValue><Modulus>44de0rtgb4J/vV4w3CQcNNX6heftTUx/v9X+jgdTVAm1RGyawf41Pczatpw6KMjwot/x3LV106tUEsD1ztRJU98Vn0JejjIXY7yIlWpX1dqfoF9ZNzE0yMTDFwrppYtwEzoGF/Fkzu31aJuaaRD1N7NpdvKGyCFz0SWnJIiWccc=</Modulus><Exponent>EQ==</Exponent></RSAKeyValue>";
                    isVerify = CryptoUtils.VerifySign (data, signature, xmlKeyString);
                    break;
            case DataType.ServerConfig:
                xmlKeyString = "<RSAKeyValue><Modulus>5GHh42HR77Q1Wib40l1hzf4XzekEiBF0LFgXSS/W/JFJ0boYjrOaqJT38HPDdGmqYDx9iNVDxf9XhcACat5mmKUFYmF1Fy3mgGozsZ+EkxtHITxpB39G5jTpM1Szv0wcaOWVjPGGxCd3O6JGrfZwNZM4TAPoH7YrEbOytJn7GUs=</Modulus><Exponent>EQ==</Exponent></RSAKeyValue>";
                    isVerify = CryptoUtils.VerifySign (data, signature, xmlKeyString);
                    break;
            case DataType.ServerAnswer:
                isVerify = CryptoUtils.VerifySign (data, signature, "<RSAKeyValue><Modulus>gMwupDhtmIA9TwbACVBiK1WflEeex60t4FFgOqIUCmSnCxb4lGXDR4nOa7UAfQksUfZPKIMXv79Mcnduvk2ACq88FCYvdsNusPeiwm1wVlALv8i5sB2B0BAVahGUHR6PZAyFWwYl+H9N75AazqfAvPayXm6UEW1qDUUc6KpASQM=</Modulus><Exponent>EQ==</Exponent></RSAKeyValue>");
                    break;
            default :
                Assert.Throw("Unknown data type " + dataType);
                break;
        }
        return isVerify;
    }
}
