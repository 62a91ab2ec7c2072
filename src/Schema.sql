-- The tables that the library reads and writes. Plain SQL that SQL Server and SQLite both take.
CREATE TABLE KS2_Customer (
    AutoID INT,
    KSCustomer_ID NVARCHAR(50),
    PlatformID INT,
    AccessThridPartType NVARCHAR(10),
    SellerNo NVARCHAR(100),
    AppKey NVARCHAR(200),
    AppSecret NVARCHAR(200),
    SessionKey NVARCHAR(500),
    SessionKeyExpireTime DATETIME,
    RefreshKey NVARCHAR(500),
    RefreshKeyExpireTime DATETIME,
    DeliveryType NVARCHAR(50),
    MarketID NVARCHAR(50),
    RealUserId NVARCHAR(100)
);
CREATE TABLE KS2_Options (
    KSCustomer_ID NVARCHAR(50),
    [Key] NVARCHAR(100),
    DATA NVARCHAR(1000)
);
CREATE TABLE ks2_Area (
    AreaID INT,
    AreaName NVARCHAR(50),
    ParentID INT
);
CREATE TABLE KS2_OrderStatusAdd (
    PlatformID INT,
    ID INT,
    MappingID NVARCHAR(100)
);
CREATE TABLE KS2_OrderGoodsRefundStatusAdd (
    PlatformID INT,
    StatusID INT,
    MappingID NVARCHAR(100)
);
CREATE TABLE KS2_LogisticsAdd (
    PlatformID INT,
    LogisticsID INT,
    PlatformCode NVARCHAR(100)
);
CREATE TABLE KS2_Log (
    Source NVARCHAR(200),
    Message NVARCHAR(4000),
    LogTime DATETIME
);
CREATE TABLE KS2_ApiCallRecord (
    CompanyName NVARCHAR(200),
    SellerName NVARCHAR(200),
    PlatformName NVARCHAR(100),
    ApiName NVARCHAR(200),
    CallDate DATETIME,
    Detail NVARCHAR(1000),
    CallCount INT
);
