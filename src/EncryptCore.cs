/*
 * Encrypts and decrypts text with AES-GCM under a 256-bit key made from the SHA-256 of the key
 * text's UTF-8 bytes. Both methods share one layout, Base64-encoded: nonce, then tag, then
 * ciphertext.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Obrovik
{
    public static class EncryptCore
    {
        /// <summary>
        /// AES(GCM)加密：密钥取自密钥文本的SHA256，返回Base64(随机nonce+校验tag+密文)
        /// </summary>
        public static string AesEncrypt(string str, string key)
        {
            byte[] bPlain = Encoding.UTF8.GetBytes(str);
            // GCM adds no padding, so the buffer is a 12-byte nonce, a 16-byte tag and as many
            // bytes as the plaintext: 5 plaintext bytes give 33 bytes.
            byte[] bData = new byte[AesGcm.NonceByteSizes.MaxSize + AesGcm.TagByteSizes.MaxSize + bPlain.Length];
            Span<byte> bNonce = bData.AsSpan(0, AesGcm.NonceByteSizes.MaxSize);
            Span<byte> bTag = bData.AsSpan(bNonce.Length, AesGcm.TagByteSizes.MaxSize);
            // A fresh random nonce on each call makes equal text under one key encrypt differently
            // every time.
            RandomNumberGenerator.Fill(bNonce);
            using (AesGcm aes = new AesGcm(SHA256.HashData(Encoding.UTF8.GetBytes(key)), bTag.Length))
            {
                aes.Encrypt(bNonce, bPlain, bData.AsSpan(bNonce.Length + bTag.Length), bTag);
            }
            return Convert.ToBase64String(bData);
        }

        /// <summary>
        /// AES(GCM)解密：无法用该密钥解密或校验失败的文本返回""
        /// </summary>
        public static string AesDecrypt(string str, string key)
        {
            try
            {
                byte[] bData = Convert.FromBase64String(str);
                int iHead = AesGcm.NonceByteSizes.MaxSize + AesGcm.TagByteSizes.MaxSize;
                // Input shorter than the 28-byte head gives a negative length here, which throws
                // into the catch below.
                byte[] bPlain = new byte[bData.Length - iHead];
                using (AesGcm aes = new AesGcm(SHA256.HashData(Encoding.UTF8.GetBytes(key)), AesGcm.TagByteSizes.MaxSize))
                {
                    aes.Decrypt(bData.AsSpan(0, AesGcm.NonceByteSizes.MaxSize), bData.AsSpan(iHead), bData.AsSpan(AesGcm.NonceByteSizes.MaxSize, AesGcm.TagByteSizes.MaxSize), bPlain);
                }
                return Encoding.UTF8.GetString(bPlain);
            }
            catch (Exception)
            {
                // Bad Base64, short input, a wrong key or altered data all come back as "", the
                // same result an empty plaintext gives.
                return "";
            }
        }
    }
}
