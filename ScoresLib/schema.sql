-- The PostgreSQL tables that PgScoreStore reads and writes (values are kept as text).
CREATE TABLE IF NOT EXISTS "tblBoard" (
    "BoardId" text PRIMARY KEY,
    "BoardName" text
);
CREATE TABLE IF NOT EXISTS "tblScore" (
    "UserId" text NOT NULL,
    "FriendlyName" text,
    "BoardId" text NOT NULL,
    "Value" text,
    PRIMARY KEY ("BoardId", "UserId")
);
