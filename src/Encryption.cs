/*
 * Flips the bits of each character of a string by XOR with a shared integer key; running the
 * method again on its output gives back the original text.
 */
using System.Text;

public static class Encryption
{
    /// <summary>
    /// Changing this key makes earlier outputs decode wrongly.
    /// </summary>
    public static int key = 17;
    
    
    public static string ApplyXOR(string textToEncrypt)
    {
        StringBuilder builtString = new StringBuilder(textToEncrypt);
        StringBuilder encryptedString = new StringBuilder(textToEncrypt.Length);

        char oneChar;
        for(int i = 0;i<textToEncrypt.Length;i++) 
        {
            oneChar = builtString[i];

            //apply XOR
            oneChar = (char)(oneChar ^ key);

            encryptedString.Append(oneChar);

        }
            
        return encryptedString.ToString();
   }
}
