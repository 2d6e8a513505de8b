/*
 * Unpacks a combined update response with sections for shop, money and experience balances,
 * promotions, advertisements and an offline database, each carrying its own "error" code. When a
 * balance section's code is None, its payload is checked with HTTPServer.Utils.TryParseJsonSign
 * and then parsed. A failed check or parse sets only that section's error field, and the other
 * sections are still read. Any exception, including the one thrown when the offline database fails
 * to load, reaches the outer catch, which nulls the whole result. Promotion and advertisement end
 * times are moved from server time to local time.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class UpdaterLoaderParsingItem
{
    public BalanceShopParsingItem m_shop;
    public BalanceMoneyParsingItem m_money;
    public BalanceExperienceParsingItem m_exp;
    public AdvertisementDesc m_advertisement;
    public byte[] m_offlineDB;

    /// <summary>
    /// Each error field starts as UnknownError until its section is read.
    /// </summary>
    public HTTPServer.Error m_shopErr = HTTPServer.Error.UnknownError;
    public HTTPServer.Error m_moneyErr = HTTPServer.Error.UnknownError;
    public HTTPServer.Error m_expErr = HTTPServer.Error.UnknownError;
    public List<PromotionDesc> m_promotions = new List<PromotionDesc>();
    public HTTPServer.Error m_promotionsErr = HTTPServer.Error.UnknownError;
    public HTTPServer.Error m_advertisementErr = HTTPServer.Error.UnknownError;
    /// <summary>
    /// Stays -1 unless the offline_db section reports no error.
    /// </summary>
    public int m_offlineDBVersion = -1;
    public HTTPServer.Error m_offlineDBErr = HTTPServer.Error.UnknownError;

    public static UpdaterLoaderParsingItem CreateFromDictionary(IDictionary parameters)
    {
        UpdaterLoaderParsingItem item = new UpdaterLoaderParsingItem();
        try
        {
            IDictionary shopParams = parameters.GetDictionary("balance_shop");
            item.m_shopErr = (HTTPServer.Error)shopParams.GetInt("error");
            if (item.m_shopErr == HTTPServer.Error.None)
            {
                IDictionary shopParamsSign;
                if (!HTTPServer.Utils.TryParseJsonSign(shopParams, out shopParamsSign, IGCryptoUtils.DataType.Balance))
                {
                    item.m_shopErr = HTTPServer.Error.UnknownError;
                    item.m_shop = null;
                }
                else
                {
                    // Besides the signed payload, the shop parser receives the whole section
                    // serialised back to JSON.
                    item.m_shop = BalanceShopParsingItem.CreateFromDictionary(shopParamsSign, shopParams.ToJson());
                    if (item.m_shop == null)
                    {
                        item.m_shopErr = HTTPServer.Error.UnknownError;
                    }
                }
            }
            else
            {
                item.m_shop = null;
            }

            IDictionary moneyParams = parameters.GetDictionary("balance_money");
            item.m_moneyErr = (HTTPServer.Error)moneyParams.GetInt("error");
            if (item.m_moneyErr == HTTPServer.Error.None)
            {
                IDictionary moneyParamsSign;
                if (!HTTPServer.Utils.TryParseJsonSign(moneyParams, out moneyParamsSign, IGCryptoUtils.DataType.Balance))
                {
                    item.m_moneyErr = HTTPServer.Error.UnknownError;
                    item.m_money = null;
                }
                else
                {
                    item.m_money = BalanceMoneyParsingItem.CreateFromDictionary(moneyParamsSign);
                    if (item.m_money == null)
                    {
                        item.m_moneyErr = HTTPServer.Error.UnknownError;
                    }
                }
            }
            else
            {
                item.m_money = null;
            }

            IDictionary expParams = parameters.GetDictionary("balance_exp");
            item.m_expErr = (HTTPServer.Error)expParams.GetInt("error");
            if (item.m_expErr == HTTPServer.Error.None)
            {
                IDictionary expParamsSign;
                if (!HTTPServer.Utils.TryParseJsonSign(expParams, out expParamsSign, IGCryptoUtils.DataType.Balance))
                {
                    item.m_expErr = HTTPServer.Error.UnknownError;
                    item.m_exp = null;
                }
                else
                {
                    item.m_exp = BalanceExperienceParsingItem.CreateFromDictionary(expParamsSign);
                    if (item.m_exp == null)
                    {
                        item.m_expErr = HTTPServer.Error.UnknownError;
                    }
                }
            }
            else
            {
                item.m_exp = null;
            }

            IDictionary promotionsParams = parameters.GetDictionary("promotions");
            item.m_promotionsErr = (HTTPServer.Error)promotionsParams.GetInt("error");
            // A non-None server code leaves m_promotions empty and keeps that code as the error.
            if (item.m_promotionsErr == HTTPServer.Error.None)
            {
                DateTime utcTime;
                if (promotionsParams.GetDateTime("utc_time", out utcTime))
                {
                    IList promotions;
                    if (promotionsParams.GetList("promotions", out promotions))
                    {
                        // The first bad element stops the loop with AnswerError, and promotions
                        // added before it stay. For example, if the second of three fails its
                        // signature check, the first is kept and the third is never read.
                        foreach (IDictionary promotionParams in promotions)
                        {
                            if (promotionParams != null)
                            {
                                IDictionary promotionParamsSign;
                                if (HTTPServer.Utils.TryParseJsonSign(promotionParams, out promotionParamsSign, IGCryptoUtils.DataType.Promotions))
                                {
                                    PromotionDesc desc = PromotionDesc.CreateFromDictionaryBase(promotionParamsSign);

                                    if (desc != null)
                                    {
                                        // Subtracting the server's utc_time from the end time
                                        // gives the time remaining, which is then added to the
                                        // local clock. Example: end 12:30 and utc_time 12:00 give
                                        // DateTime.Now plus 30 minutes.
                                        desc.SetEndTime(DateTime.Now + (desc.GetEndTime() - utcTime));
                                        item.m_promotions.Add(desc);
                                    }
                                    else
                                    {
                                        item.m_promotionsErr = HTTPServer.Error.AnswerError;
                                        break;
                                    }
                                }
                                else
                                {
                                    item.m_promotionsErr = HTTPServer.Error.AnswerError;
                                    break;
                                }
                            }
                            else
                            {
                                item.m_promotionsErr = HTTPServer.Error.AnswerError;
                                break;
                            }
                        }
                    }
                    else
                    {
                        item.m_promotionsErr = HTTPServer.Error.AnswerError;
                    }
                }
                else
                {
                    item.m_promotionsErr = HTTPServer.Error.AnswerError;
                }
            }

            // Any advertisement failure, whatever the server's code, is reported as AnswerError.
            item.m_advertisement = CreateAdvertisementItem(parameters);

            if (item.m_advertisement == null)
            {
                item.m_advertisementErr = HTTPServer.Error.AnswerError;
            }
            else
            {
                item.m_advertisementErr = HTTPServer.Error.None;
            }


            IDictionary offline_db_params = parameters.GetDictionary("offline_db");
            item.m_offlineDBErr = (HTTPServer.Error)offline_db_params.GetInt("error");
            if (item.m_offlineDBErr == HTTPServer.Error.None)
            {
                item.m_offlineDBVersion = offline_db_params.GetInt("version");
                // The raw bytes are kept in m_offlineDB and loaded into a temporary
                // TimeShiftOfflineDB only to test that they load.
                item.m_offlineDB = offline_db_params.GetBytes("db");
                TimeShiftOfflineDB tsdDB = new TimeShiftOfflineDB();
                if (!tsdDB.Load(item.m_offlineDB))
                {
                    item.m_offlineDBErr = HTTPServer.Error.AnswerError;
                    // A load failure aborts the whole result: this throw lands in the outer catch,
                    // which returns null.
                    throw new HTTPServer.Answer.Exception(HTTPServer.Error.AnswerError, "TimeShiftOfflineDB.CreateFromBytes");
                }
            }

        }
        catch (Exception ex2)
        {
            Assert.Throw("UpdaterLoaderParsingItem.CreateFromDictionary. Exception: " + ex2.Message);
            return null;
        }
        return item;
    }

    /// <summary>
    /// Returns null at the first failed step: a non-None error, a missing utc_time, a missing or
    /// unverified "base", a missing "lang", or a failed parse. Only "base" goes through the
    /// signature check; "lang" is used as received.
    /// </summary>
    private static AdvertisementDesc CreateAdvertisementItem(IDictionary parameters)
    {
        IDictionary advertisementParams = parameters.GetDictionary("advertisements");
        HTTPServer.Error err = (HTTPServer.Error)advertisementParams.GetInt("error");
        if (err != HTTPServer.Error.None)
        {
            return null;
        }
        DateTime utcTime;
        if (!advertisementParams.GetDateTime("utc_time", out utcTime))
        {
            return null;
        }

        IDictionary baseAdvertisementParams;
        if (!advertisementParams.GetDictionary("base", out baseAdvertisementParams))
        {
            return null;
        }
        IDictionary baseAdvertisementSignedParams;
        if (!HTTPServer.Utils.TryParseJsonSign(baseAdvertisementParams, out baseAdvertisementSignedParams, IGCryptoUtils.DataType.Promotions))
        {
            return null;
        }

        IDictionary langAdvertisementParams;
        if (!advertisementParams.GetDictionary("lang", out langAdvertisementParams))
        {
            return null;
        }

        AdvertisementDesc desc = AdvertisementDesc.CreateFromDictionary(baseAdvertisementSignedParams, langAdvertisementParams);
        if (desc == null)
        {
            return null;
        }

        // Same shift as for promotions: remaining server time is added to the local clock.
        desc.EndTime = DateTime.Now + (desc.EndTime - utcTime);
        return desc;
    }
}
