-- 接口参数：每个接口在门店、收款台的网关参数
CREATE TABLE IF NOT EXISTS interface_param (
    interface_id text NOT NULL,
    store_id     text NOT NULL,
    sktno        text NOT NULL,
    appkey       text NOT NULL,
    appsecret    text,
    url          text,
    channel_code text,
    PRIMARY KEY (interface_id, store_id, sktno)
);

-- token 缓存：url 为取 token 的地址
CREATE TABLE IF NOT EXISTS access_token (
    appkey      text PRIMARY KEY,
    appsecret   text,
    url         text,
    token       text,
    expire_time timestamptz,
    ent_id      text
);
