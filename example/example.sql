-- The example's rows: its app, whose token is asked for at the gateway stand-in, and the interface
-- parameters for a request with no Url. Loading them again clears the saved token, which a
-- restarted stand-in no longer knows.
INSERT INTO access_token (appkey, appsecret, url) VALUES ('demo', 'demosecret', 'http://127.0.0.1:8601/token')
    ON CONFLICT (appkey) DO UPDATE SET appsecret = EXCLUDED.appsecret, url = EXCLUDED.url, token = NULL;
INSERT INTO interface_param (interface_id, store_id, sktno, appkey, appsecret, url, channel_code)
    VALUES ('PAY', 'S001', '01', 'demo', 'demosecret', 'http://127.0.0.1:8601', '24')
    ON CONFLICT DO NOTHING;
