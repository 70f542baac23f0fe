CREATE TABLE Subscriptions (Id BLOB PRIMARY KEY, Name TEXT, Token BLOB NOT NULL, Enabled INTEGER NOT NULL, Removed INTEGER NOT NULL);
CREATE TABLE Stores (Id BLOB PRIMARY KEY, Name TEXT, Address TEXT, Removed INTEGER NOT NULL, SubscriptionId BLOB NOT NULL REFERENCES Subscriptions(Id));
CREATE TABLE Devices (Id BLOB PRIMARY KEY, Name TEXT, Exportable INTEGER NOT NULL, Removed INTEGER NOT NULL,
    StoreId BLOB NOT NULL REFERENCES Stores(Id), SubscriptionId BLOB NOT NULL REFERENCES Subscriptions(Id));
CREATE TABLE DeviceConfigurations (Id BLOB PRIMARY KEY REFERENCES Devices(Id), Device BLOB, Member BLOB, CashPaymentType BLOB,
    CashLessPaymentType BLOB, DiscountType BLOB, RemovalType BLOB, RemovalPaymentType BLOB, GuestName TEXT, DefaultCloseTable BLOB,
    SelectedSection BLOB);
CREATE TABLE Documents (Id BLOB PRIMARY KEY, Type TEXT NOT NULL, Number TEXT, Opened DATETIME NOT NULL, Result REAL NOT NULL,
    Status INTEGER NOT NULL, RetryCount INTEGER NOT NULL, ForeignOrderIdenty BLOB, StoreId BLOB NOT NULL REFERENCES Stores(Id),
    DeviceId BLOB NOT NULL REFERENCES Devices(Id));
CREATE TABLE Transactions (Id BLOB PRIMARY KEY, Type TEXT NOT NULL, DocumentId BLOB NOT NULL REFERENCES Documents(Id), PaymentType INTEGER,
    Sum REAL, PositionId BLOB, Name TEXT, Quantity REAL, Price REAL, Result REAL);
CREATE TABLE Logs (Id BLOB PRIMARY KEY, Date DATETIME NOT NULL, Message TEXT, DeviceId BLOB REFERENCES Devices(Id), DocumentId BLOB REFERENCES Documents(Id));
CREATE TABLE EntityConfigOptions (Id BLOB PRIMARY KEY, Ref BLOB NOT NULL, Option INTEGER NOT NULL, Source TEXT, Value TEXT);
CREATE TABLE SessionConfigs (Id BLOB PRIMARY KEY, AutoOpen INTEGER NOT NULL, AutoClose INTEGER NOT NULL, OpenHour INTEGER NOT NULL,
    OpenMinutes INTEGER NOT NULL, CloseHour INTEGER NOT NULL, CloseMinutes INTEGER NOT NULL, Member BLOB NOT NULL);
CREATE TABLE CatalogItems (Id BLOB PRIMARY KEY, "Group" INTEGER NOT NULL, Exportable INTEGER NOT NULL);
